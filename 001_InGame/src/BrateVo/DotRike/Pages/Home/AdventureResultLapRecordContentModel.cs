/*
 * Holds the data for one lap-record row. Its values are fixed at construction, and the seconds
 * count becomes a TimeSpan.
 */
using GeneratedCommon.Data;
using System;
using UnityEngine;

namespace BrateVo.DotRike.Pages.Home
{
	public class AdventureResultLapRecordContentModel : BindableBase
	{
		public int FloorNumber { get; private set; }
		public TimeSpan RecordTime { get; private set; }
		public int Index { get; private set; }

		public Color LapTimeColor { get; private set; }

		public AdventureResultLapRecordContentModel(int floorNumber, int recordSeconds, int index, Color lapTimeColor)
		{
			this.FloorNumber = floorNumber;
			// TimeSpan normalizes the seconds, so 3725 becomes 1:02:05. Very large counts can
			// exceed 999 hours, which the row view then clamps.
			this.RecordTime = new TimeSpan(0, 0, recordSeconds);
			this.Index = index;
			this.LapTimeColor = lapTimeColor;
		}
	}
}
