/*
 * Shows the HeaderText of its DocumentItemHeaderContentModel data context in a Text component.
 * From Start on, the text is set from the current model, again whenever the data context changes,
 * and whenever a HeaderText property-change event arrives.
 */
using System;
using WelneLio;
using WelneLio.UI.Controls;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Views
{
	[DataContextType(typeof(DocumentItemHeaderContentModel))]
	public class DocumentItemHeaderContent : CommonView, IDataContextType
	{
		#pragma warning disable 0649
		[SerializeField]
		Text _headerText;
		#pragma warning restore 0649
		
		System.Type IDataContextType.DataContextType
		{
			get { return typeof(DocumentItemHeaderContentModel); }
		}
		
		public DocumentItemHeaderContentModel ViewModel
		{
			// Hard cast: a data context of another type throws here.
			get { return (DocumentItemHeaderContentModel)DataContext; }
		}
		
		void SetHeaderText(string value)
		{
			_headerText.text = value;
		}
		
		void OnStart()
		{
			this.DataContextChanged.Subscribe(
				dc => {
					// A null context leaves the previous text in place.
					if (ViewModel == null) return;
					SetHeaderText(ViewModel?.HeaderText);
				});
			
			SourcePropertyChangedEvent.Subscribe(value => {
				var propName = value.EventArgs.PropertyName;
				if (propName == nameof(DocumentItemHeaderContentModel.HeaderText))
				{
					SetHeaderText(ViewModel?.HeaderText);
				}
			});
			if (ViewModel != null)
			{
				SetHeaderText(ViewModel?.HeaderText);
			}
		}
		
		protected override void StartInternal()
		{
			base.StartInternal();
			
			OnStart();
		}
	}
}
