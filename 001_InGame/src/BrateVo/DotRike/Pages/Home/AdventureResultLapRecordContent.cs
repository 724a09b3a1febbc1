/*
 * Renders one row of an adventure result's lap list. It shows the floor number with an "F" suffix
 * and the lap time, formatted and capped. The background alpha alternates by row index, and the
 * time text uses the model's color. Values are pushed on a data context change, on per-property
 * change events, and once for a model already set at start.
 */
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.UI;
using BrateVo.DotRike.Game.Children;
using System;
using System.Linq;
using UniRx;

namespace BrateVo.DotRike.Pages.Home
{
	[DataContextType(typeof(AdventureResultLapRecordContentModel))]
	public class AdventureResultLapRecordContent : CommonView, IDataContextType
	{
		[SerializeField]
		Text _floorNumberText;
		[SerializeField]
		Text _lapTimeText;
		[SerializeField]
		Image _backgroundImage;


		Type IDataContextType.DataContextType { get { return typeof(AdventureResultLapRecordContentModel);  } }
		public new AdventureResultLapRecordContentModel ViewModel { get { return (AdventureResultLapRecordContentModel)this.DataContext; } }
		void SetFloorNumber(int value)
        {
            // For example, floor 3 is shown as "3F".
            this._floorNumberText.text = value + "F"; 
        }

		void SetRecordTime(TimeSpan value)
		{
			// Times over 999 hours are clamped to 999:59:59, so 1000 hours displays the same as
			// the cap.
			if (value.TotalHours > 999)
				value = new TimeSpan(999, 59, 59);

            this._lapTimeText.text = value.FormatDigital();
		}

		void SetIndex(int value)
		{
			var color = this._backgroundImage.color;
			// Even indexes get alpha 0.25 and odd ones 0, giving striped rows: 0 and 2 are tinted,
			// while 1 and 3 are clear. The RGB values are kept.
			color.a = (value % 2 == 0) ? 0.25f : 0;
			this._backgroundImage.color = color;
		}
		void SetLapTimeColor(Color value)
		{
			this._lapTimeText.color = value;

		}

		void OnStart()
        {
   			this.DataContextChanged.Subscribe((dc) =>
			{
				// A cleared data context leaves the row's previous values displayed.
				if(this.ViewModel == null)
				{
					return;
				}

                SetFloorNumber(this.ViewModel == null ? default(int) : this.ViewModel.FloorNumber);
				SetRecordTime(this.ViewModel == null ? default(TimeSpan) : this.ViewModel.RecordTime);
                SetIndex(this.ViewModel == null ? default(int) : this.ViewModel.Index);
				SetLapTimeColor(this.ViewModel == null ? default(Color) : this.ViewModel.LapTimeColor);
            });
   			this.SourcePropertyChangedEvent.Subscribe((value) =>
            {
                switch(value.EventArgs.PropertyName)
				{
					case "FloorNumber":
						SetFloorNumber(this.ViewModel == null ? default(int) : this.ViewModel.FloorNumber);
						return;
					case "RecordTime":
						SetRecordTime(this.ViewModel == null ? default(TimeSpan) : this.ViewModel.RecordTime);
						return;
					case "Index":
						SetIndex(this.ViewModel == null ? default(int) : this.ViewModel.Index);
						return;
					case "LapTimeColor":
						SetLapTimeColor(this.ViewModel == null ? default(Color) : this.ViewModel.LapTimeColor);
						return;
                }
            });
			
			// This fills the row from a model that is already set when OnStart runs.
			var viewModel = this.ViewModel;
			if (viewModel != null)
			{
				SetFloorNumber(this.ViewModel == null ? default(int) : this.ViewModel.FloorNumber);
				SetRecordTime(this.ViewModel == null ? default(TimeSpan) : this.ViewModel.RecordTime);
				SetIndex(this.ViewModel == null ? default(int) : this.ViewModel.Index);
				SetLapTimeColor(this.ViewModel == null ? default(Color) : this.ViewModel.LapTimeColor);
			}
        }
		
		protected override void StartInternal()
		{
			base.StartInternal();
			this.OnStart();
		}
	}
}
