/*
 * Declares a mutable point holding three public double coordinates set by its constructor.
 */
using System.Windows.Media.Media3D;

namespace NORVATEC.AIMS.DigitalDashboard.Controls
{
	class Point3D
	{
		public double X;
		public double Y;
		public double Z;
		public Point3D(double x, double y, double z)
		{
			this.X = x;
			this.Y = y;
			this.Z = z;
		}
	}
}
