/*
 * Shows one adjustable integer row in the range editor. Four buttons step the model's Value by
 * -10, -1, +1 or +10. The result goes through Utils.Clamp with the RangedValue bounds, after which
 * the label text is refreshed and the optional callback receives the new value. Binding happens on
 * a data-context change or at start.
 */
using GeneratedCommon;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace BrateVo.DotRike.Development
{
	[DataContextType(typeof(DebugRangeEditorContentModel))]
	public class DebugRangeEditorContent : CommonView, IDataContextType
{
	[SerializeField]
	private System.Collections.Generic.List<CommonButton> _buttons;
	[SerializeField]
	private Text _valueText;
	Type IDataContextType.DataContextType
	{
		get { return typeof(DebugRangeEditorContentModel); }
	}
	public DebugRangeEditorContentModel ViewModel
	{
		get { return (DebugRangeEditorContentModel)DataContext; }
	}
	private void SetBindingThis(DebugRangeEditorContentModel value)
	{
			DataContextDisposables.Add(Value1Button.Click.Subscribe(_ => UpdateValue(value, -10)));
			DataContextDisposables.Add(Value2Button.Click.Subscribe(_ => UpdateValue(value, -1)));
			DataContextDisposables.Add(Value3Button.Click.Subscribe(_ => UpdateValue(value, 1)));
			DataContextDisposables.Add(Value4Button.Click.Subscribe(_ => UpdateValue(value, 10)));
			// The text is the label and the current value separated by a space, such as "Label 5".
			_valueText.text = value.RangedValue.Label + " " + value.Value;
		}
		private void OnStart()
		{
			DataContextChanged.Subscribe(dc =>
			{
				if (ViewModel == null)
				{
					return;
				}
				SetBindingThis(ViewModel);
			});
			if (ViewModel != null)
			{
				SetBindingThis(ViewModel);
			}
		}
		private CommonButton Value1Button { get { return _buttons[0]; } }
		private CommonButton Value2Button { get { return _buttons[1]; } }
		private CommonButton Value3Button { get { return _buttons[2]; } }
		private CommonButton Value4Button { get { return _buttons[3]; } }
		protected override void StartInternal()
		{
			base.StartInternal();
			OnStart();
			// These captions only describe the steps wired in SetBindingThis, so they must be kept
			// in step with those numbers.
			Value1Button.Label = "-10";
			Value2Button.Label = "-1";
			Value3Button.Label = "+1";
			Value4Button.Label = "+10";
		}
		private void UpdateValue(DebugRangeEditorContentModel vm, int added)
		{
			// The step is added before clamping; for example, Value 3 with -10 gives -7, which
			// Clamp then receives together with MinValue and MaxValue.
			vm.Value = InGame.Utils.Clamp(vm.Value + added, vm.RangedValue.MinValue, vm.RangedValue.MaxValue);
			_valueText.text = vm.RangedValue.Label + " " + vm.Value;
			// The callback is optional and receives the model's Value after clamping;
			// RangedValue.Value itself is never changed.
			if (vm.RangedValue.ValueChangedCallback != null)
			{
				vm.RangedValue.ValueChangedCallback(vm.Value);
			}
		}
}
}
