/*
 * Declares a compass direction enum, whose first member None is its default value 0, and an enum
 * of chart kinds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using NORVATEC.AIMS.DigitalDashboard.Controls;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
    #region CompassControl Enums

	public enum Direction
	{
		None,
		North,
		NorthEast,
		East,
		SouthEast,
		South,
		SouthWest,
		West,
		NorthWest
	}

    #endregion

	#region ChartDesign Enums

	public enum ChartType
	{
		XY,
		Pie,
		Gauge,
		Numeric
	}

	#endregion
}
