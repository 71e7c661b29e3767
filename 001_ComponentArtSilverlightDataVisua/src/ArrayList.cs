/*
 * A plain object collection that inherits Collection<Object> and adds no members.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    class ArrayList : Collection<Object>
    {
    }
}
