/*
 * Describes one member by caption, unique name, hierarchy name and description, linked to its
 * parent level; the empty constructor leaves every property null.
 */
using System;
using System.ComponentModel;

namespace ComponentArt.Silverlight.DataVisualization.Data.MD
{
    public class Member : IUniqueMember
    {
        public Member()
        { 
        
        }
        public string Caption { get; set; }//:String
        public string UniqueName { get; set; }//:String
        public string HierarchyName { get; set; }//:String
        public string Description { get; set; }//:String
        public Level ParentLevel { get; set; }
        
    }
}
