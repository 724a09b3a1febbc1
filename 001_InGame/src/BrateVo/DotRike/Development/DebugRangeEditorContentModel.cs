/*
 * Pairs a fixed description of an editable integer (label, starting value, bounds and optional
 * change callback) with a model whose public Value field holds the current edit, starting from the
 * description's value. RangedValue has private setters, so editing changes only the model's Value.
 */
using System;
namespace BrateVo.DotRike.Development
{
	public struct RangedValue
	{
		public string Label { get; private set; }
		public int Value { get; private set; }
		public int MinValue { get; private set; }
		public int MaxValue { get; private set; }
		public Action<int> ValueChangedCallback { get; private set; }
		public RangedValue(string label, int value, int minValue, int maxValue, Action<int> valueChanged)
		{
			Label = label;
			Value = value;
			MinValue = minValue;
			MaxValue = maxValue;
			ValueChangedCallback = valueChanged;
		}
	}

	public class DebugRangeEditorContentModel
	{
		public RangedValue RangedValue;
		public int Value;

		public DebugRangeEditorContentModel(RangedValue value)
		{
			RangedValue = value;
			Value = RangedValue.Value;
		}
	}
}
