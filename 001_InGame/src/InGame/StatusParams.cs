/*
 * StatusOne is one active status: its type, its parameters and a count of elapsed turns, with
 * remaining turns and expiry derived from them. StatusParams wraps an int array whose slot 0 is
 * the turn count, read through SafeGet with defaults for missing slots. StatusTypeComparer
 * compares and hashes StatusType by its integer value.
 */
using WelneLio;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InGame
{
	public class StatusOne
	{
		public BrateVo.DotRike.StatusType StatusType { get; private set; }
		public StatusParams StatusParams { get; private set; }
		public int ElapsedTurns { get; private set; }
		/// <summary>
		/// Floored at 0: 5 turns with 7 elapsed gives 0, so the status counts as expired, and a
		/// turn count of 0 is expired at once.
		/// </summary>
		public int RemainingTurns { get { return Mathf.Max(0, StatusParams.Turns - ElapsedTurns); } }
		public bool IsExpired { get { return RemainingTurns <= 0; } }

		public StatusOne(BrateVo.DotRike.StatusType statusType, StatusParams statusParams)
		{
			StatusType = statusType;
			StatusParams = statusParams;
			ElapsedTurns = 0;
		}

		public void ElapseTurn()
		{
			++ElapsedTurns;
		}

		public int SafeGetValue(int index, int defaultValue)
		{
			return StatusParams.SafeGetValue(index, defaultValue);
		}

		public int[] ToInterruptionData()
		{
			// NOTE: StatusType, ElapsedTurns, Values...
			var values = new List<int>() { (int)StatusType, ElapsedTurns };
			values.AddRange(StatusParams.Values);
			return values.ToArray();
		}

		public static StatusOne From(int[] interruptionData)
		{
			var statusType = interruptionData[0];
			var elapsedTurns = interruptionData[1];
			var statusParamValues = interruptionData.Skip(2).ToArray();
			// The constructor starts the count at 0, so the saved elapsed turns are set
			// afterwards.
			return new StatusOne((BrateVo.DotRike.StatusType)statusType, new StatusParams(statusParamValues)) { ElapsedTurns = elapsedTurns };
		}
	}

	public class StatusParams
	{
		public int[] Values { get; private set; }
	
		public int Turns { get { return SafeGetValue(0, 0); } }

		/// <summary>
		/// With no argument this makes a one-slot array holding MaximumEffectiveTurns.
		/// </summary>
		public StatusParams(int turns = Status.MaximumEffectiveTurns) : this(new int[] { turns }) { }
		public StatusParams(int[] values)
		{
			Assert.IsNotNull(values);
			Assert.IsTrue(values.Length > 0);
			// The array is kept as passed; it must be non-null and non-empty.
			Values = values;
		}
	
		public int SafeGetValue(int index, int defaultValue)
		{
			return Values.SafeGet(index, defaultValue);
		}
	}
	
    // メモ : HashCodeで比較してます
    public class StatusTypeComparer : IEqualityComparer<BrateVo.DotRike.StatusType>
    {
        public bool Equals(BrateVo.DotRike.StatusType a, BrateVo.DotRike.StatusType b)
        {
            return a == b;
        }

        public int GetHashCode(BrateVo.DotRike.StatusType statusType)
        {
            return (int)statusType;
        }
    }
}
