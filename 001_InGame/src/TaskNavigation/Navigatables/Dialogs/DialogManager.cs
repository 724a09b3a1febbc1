using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using WelneLio;

namespace TaskNavigation.Navigatables.Dialogs
{
    /// <summary>
    /// Makes the dialog groups of a scene and finds the dialog view for a view model: the view
    /// class marked with [DataContextType] for the model's type; for a
    /// <see cref="CommonDialogModel"/>, the scene's concrete <see cref="CommonDialog"/>.
    /// </summary>
    public class DialogManager
    {
        Type _commonDialogType;

        /// <summary>
        /// A group whose dialogs go under <paramref name="upperParent"/> and whose background goes
        /// under <paramref name="lowerParent"/>; its dialogs close when <paramref name="ct"/> is cancelled.
        /// </summary>
        public DialogGroup Create(GameObject upperParent, GameObject lowerParent, CancellationToken ct = default(CancellationToken))
        {
            return new DialogGroup(this, upperParent, lowerParent, ct);
        }

        internal Type FindViewType(Type viewModelType)
        {
            if (typeof(CommonDialogModel).IsAssignableFrom(viewModelType))
            {
                return _commonDialogType ?? (_commonDialogType = FindCommonDialogType());
            }
            return DataContextTypeAttribute.FindViewType(viewModelType);
        }

        static Type FindCommonDialogType()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(GetLoadableTypes)
                .FirstOrDefault(t => !t.IsAbstract && typeof(CommonDialog).IsAssignableFrom(t));
        }

        static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
