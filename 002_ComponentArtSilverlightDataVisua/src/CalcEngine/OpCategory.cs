/*
 * Groups calculation operations by shape: leaves, unary and binary operations, plus general and
 * special kinds.
 */
using System.Windows;


namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{
    internal enum OpCategory
    {
        General      = 0x00,
        Leaf             = 0x01,
        UnaryOperation   = 0x02,
        BinaryOperation  = 0x03,
        Special          = 0x04
    }

}
