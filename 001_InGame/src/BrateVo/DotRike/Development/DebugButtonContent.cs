/*
 * A button that shows the Text of the DebugContentModel held in its data context as its label. It
 * applies the label once at start if a model is already present, and again each time
 * DataContextChanged fires.
 */
using System;
using UnityEngine;
using UniRx;

namespace BrateVo.DotRike.Development
{
    using BrateVo.DotRike.UI;
    using WelneLio;
    
    [DataContextType(typeof(DebugContentModel))]
    public class DebugButtonContent : CommonButton, IDataContextType
    {
        Type IDataContextType.DataContextType
        {
            get { return typeof(DebugContentModel); }
        }

        public DebugContentModel ViewModel
        {
            get { return (DebugContentModel) DataContext; }
        }

        void SetBindingThis(DebugContentModel value)
        {
            this.Label = value.Text;
        }

        /// <summary>
        /// This runs from StartInternal, after the base start logic. If the data context is null or
        /// holds something else, the cast in ViewModel gives null and the label is left as it was.
        /// </summary>
        void OnStart()
        {
            DataContextChanged
                .Subscribe(dc =>
                           {
                               if (ViewModel == null) return;
                               SetBindingThis(ViewModel);
                           });
            if (ViewModel != null)
                SetBindingThis(ViewModel);
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
        }
    }
}
