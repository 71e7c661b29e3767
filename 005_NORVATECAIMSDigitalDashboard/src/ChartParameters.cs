/*
 * Declares two enums: kinds of overlay message, and a flags set of date and time parts whose
 * single bits combine into named composites.
 */
using System;
using System.Windows;
using NORVATEC.AIMS.DigitalDashboard.Controls;

namespace NORVATEC.AIMS.DigitalDashboard
{
	#region Enum OverlayMessage

	public enum OverlayMessage
	{
		Nothing,
		EmptyDataset,
		Timeout,
		Processing,
		TooMuchData,
		InvalidQuery,
		InvalidQueryNeedle1,
		InvalidQueryNeedle2,
		InvalidQueryNeedle3,
		InvalidQueryMaxValue,
		PredefinedChartUndefined,
		Generic
	}
	#endregion
	#region Enum Datetime Fields

	[Flags]
	public enum DateTimeFields
	{
		Year = 1,
		Month = 2,
		Day = 4,
		Hour = 8,
		Minute = 16,
		TwoDigitYear = 32,
		/// <summary>
		/// Composites are bitwise ORs, so DateTime is 31 (1+2+4+8+16); TwoDigitYear (32) belongs to
		/// no composite.
		/// </summary>
		DateTime = Year | Month | Day | Hour | Minute,
		DateOnly = Year | Month | Day,
		TimeOnly = Hour | Minute,
		MMDD = Month | Day,
		MMYYYY = Month | Year
	}
	#endregion
}
