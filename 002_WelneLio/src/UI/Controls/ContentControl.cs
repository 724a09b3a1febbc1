using System;

namespace WelneLio.UI.Controls
{
    /// <summary>
    /// Shows one child view for its DataContext: the view class that the model's
    /// [DataContextType] names, made from the prefab of that class name. A model of the same
    /// view class reuses the child.
    /// </summary>
    public class ContentControl : CommonView
    {
        private CommonView _content;

        protected override void OnDataContextChanged()
        {
            base.OnDataContextChanged();

            var model = DataContext;
            var viewType = model == null ? null : DataContextTypeAttribute.FindViewType(model.GetType());
            if (model != null && viewType == null) throw new InvalidOperationException($"No view class is marked with [DataContextType(typeof({model.GetType().Name}))].");

            if (_content != null && _content.GetType() != viewType)
            {
                Destroy(_content.gameObject);
                _content = null;
            }
            if (viewType == null) return;

            if (_content == null) _content = CreateView(viewType, transform);
            _content.DataContext = model;
        }
    }
}
