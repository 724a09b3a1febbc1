using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelneLio
{
    /// <summary>
    /// Marks a view class with the view model type it shows. Lists, content controls and dialog
    /// groups use it to find the view for a model: the view class's name is also the name of its
    /// prefab.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class DataContextTypeAttribute : Attribute
    {
        private static readonly Dictionary<Type, Type> ViewTypes = new Dictionary<Type, Type>();
        private static readonly HashSet<Assembly> ScannedAssemblies = new HashSet<Assembly>();

        public Type DataContextType { get; }

        public DataContextTypeAttribute(Type dataContextType)
        {
            DataContextType = dataContextType;
        }

        /// <summary>
        /// The view class marked for the model type, or for its nearest base type that has one.
        /// Null when no loaded class is marked for it.
        /// </summary>
        public static Type FindViewType(Type dataContextType)
        {
            for (var t = dataContextType; t != null; t = t.BaseType)
            {
                var viewType = FindViewTypeExactly(t);
                if (viewType != null) return viewType;
            }
            return null;
        }

        private static Type FindViewTypeExactly(Type dataContextType)
        {
            lock (ViewTypes)
            {
                if (!ViewTypes.ContainsKey(dataContextType))
                {
                    // Assemblies can be loaded later, so each miss looks through the ones not seen yet.
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (assembly.IsDynamic || !ScannedAssemblies.Add(assembly)) continue;
                        foreach (var type in GetLoadableTypes(assembly))
                        {
                            foreach (var attribute in type.GetCustomAttributes<DataContextTypeAttribute>(false))
                            {
                                ViewTypes.TryAdd(attribute.DataContextType, type);
                            }
                        }
                    }
                }
                return ViewTypes.TryGetValue(dataContextType, out var viewType) ? viewType : null;
            }
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
