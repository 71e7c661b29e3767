/*
 * Kinds of token in calculation text: names, numbers, literals, text, colors and an end marker.
 */
using System.Windows;
using System.Windows.Media; 


namespace ComponentArt.Silverlight.DataVisualization.CalcEngine
{  
    internal enum TokenKind
    {
        Name = 0,
        Number,
        Literal,
        Text,
        Color,
        End
    }
}
