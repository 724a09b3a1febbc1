/*
 * Shows one credits section: the title, the list lines joined by newlines, and a top padding for
 * the layout group. Values are applied on a data-context change or at start when a model is
 * already set. No property-change subscription exists, and the model's setters are private, so
 * values change only when a new model is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
	[DataContextType(typeof(CreditTitleContentModel))]
	public class CreditTitleContent : CommonView, IDataContextType
	{
		[SerializeField]
		LayoutGroup _layoutGroup;

		[SerializeField]
		Text _titleText;

		[SerializeField]
		Text _listText;


		Type IDataContextType.DataContextType => typeof(CreditTitleContentModel);

		public CreditTitleContentModel ViewModel => (CreditTitleContentModel)this.DataContext;

		void SetTitle(string value)
		{
			this._titleText.text = value;
		}
		void SetList(string[] value)
		{
			// For example, ["A", "B"] becomes "A\nB".
			this._listText.text = string.Join("\n", value);
		}
		void SetPadding(int value)
		{
			// Edits padding.top on the layout group's existing padding object in place; the
			// model's default is 160.
			this._layoutGroup.padding.top = value;
		}

		void OnStart()
		{
			this.DataContextChanged.Subscribe(dc =>
			{
				if (this.ViewModel == null) { return; }

				this.SetTitle(this.ViewModel?.Title);
				this.SetList(this.ViewModel?.List);
				this.SetPadding(this.ViewModel == null ? 0 : this.ViewModel.Padding);
			});

			if (this.ViewModel != null)
			{
				this.SetTitle(this.ViewModel?.Title);
				this.SetList(this.ViewModel?.List);
				this.SetPadding(this.ViewModel == null ? 0 : this.ViewModel.Padding);
			}
		}

		protected override void StartInternal()
		{
			base.StartInternal();
			this.OnStart();
		}
	}
}
