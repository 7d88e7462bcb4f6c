/*
 * Helpers that search an element tree for descendants, either by name or by type. They use
 * reflection to step through any property named Content or Children rather than relying on
 * specific layout types. FindChildren walks Element children, while FindVisualChildren descends
 * only into VisualElement children; both fill one list shared across the recursion, and on an
 * exception they log it and return what they have so far. GetChild and GetTemplateChild first try
 * a name-scope lookup on the node, then repeat that lookup on each descendant found by those walks
 * and return the first hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Xamarin.Forms;
using Pritarix.Standard.ExtensionsUtils;
using Pritarix.Standard.Models.Diagnostics;

namespace Pritarix.XF.UI
{
    public static class VisualTreeHelper
    {
        /// <summary>
        /// Gets the child Object
        /// By name, looks in all direct and indirect children
        /// </summary>
        public static T GetChild<T>(VisualElement parent, string name) where T : Element
        {
            // A null parent returns null, since T is a reference type, so callers get null rather
            // than an exception.
            if (parent == null)
                return default(T);

            var ChildWithProp = ((Element)parent).FindByName< T >(name);
            if (ChildWithProp != null)
                return ChildWithProp;

            // FindVisualChildren returns every visual descendant, not only direct ones, and each
            // of them is searched again by the recursive call, so a node can be looked at more
            // than once. The first non-null match in list order wins.
            foreach (var child in FindVisualChildren<VisualElement>((VisualElement)parent, parent))
            {
                var foundChild = GetChild<T>(child, name);
                if (foundChild != null)
                    return foundChild;
            }

            return default(T);
        }

        /// <summary>
        /// Gets the template child. Similar to WPFs Template Child
        /// </summary>
        /// <param name="parent">Parent.</param>
        /// <param name="name">Name.</param>
        public static T GetTemplateChild<T>(Element parent, string name) where T : Element
        {
            if (parent == null)
                return default(T);

            var ChildWithProp = parent.FindByName<T>(name);
            if (ChildWithProp != null)
                return ChildWithProp;

            // This uses the Element walk instead of the visual one, so children that are Elements
            // but not VisualElements are also searched.
            foreach (var child in FindChildren<Element>(parent, parent))
            {
                var foundChild = GetTemplateChild<T>(child, name);
                if (foundChild != null)
                    return foundChild;
            }

            return default(T);
        }

        /// <summary>
        /// Return all children of specified type in the logical tree
        /// </summary>
        public static List<T> FindChildren<T>(this Element parentElement, Element whereSearch,
                                              string containsStringName = null, List<T> result = null)
        {
            // Callers normally leave result null. Recursive calls pass the same list, so every
            // level appends to one collection.
            result = result ?? new List<T>();

            try
            {
                // Content and Children are looked up by name on the runtime type, so any container
                // exposing either property is walked, whatever its class. A node that has a
                // Children property is treated as a layout, and its Content is ignored.
                var props = ((Object)whereSearch).GetType().GetRuntimeProperties();
                var contentProperty = props.FirstOrDefault(w => w.Name == "Content");
                var childrenProperty = props.FirstOrDefault(w => w.Name == "Children");

                if (childrenProperty == null)
                {
                    if (contentProperty != null)
                    {
                        var content = contentProperty.GetValue(whereSearch);
                        // Descendants of the content are added before the content itself, so the
                        // list comes out in post-order.
                        if ((content is Element somewhereGoodSearch))
                            FindChildren(parentElement, somewhereGoodSearch, containsStringName, result);
                        // With a name filter, the content is kept only if the parentElement has a
                        // field that meets two tests. parentElement is the root, not the current
                        // node. The field's name must contain the filter, compared in lowercase,
                        // and the field must hold the same object reference.
                        if (content is T && (string.IsNullOrEmpty(containsStringName) || parentElement.GetType().GetRuntimeFields().Any(f => f.Name.ToLower().Contains(containsStringName.ToLower()) && f.GetValue(parentElement) == content)))
                            result.Add((T)content);
                    }
                    return result;
                }

                IEnumerable childrens;

                // If Children is not enumerable, the foreach below throws, and the catch logs it
                // and returns what was collected so far.
                childrens = (childrenProperty.GetValue(whereSearch)) as IEnumerable;

                foreach (var item in childrens)
                {
                    // Recursion happens before the type and name checks, so items filtered out
                    // below are still searched into. Example: for a StackLayout holding a Grid
                    // that holds a Label, FindChildren<View>(page, stack) returns [Label, Grid].
                    if (item is Element element)
                        FindChildren(parentElement, element, containsStringName, result);

                    if (item is T)
                    {
                        if (!string.IsNullOrEmpty(containsStringName))
                        {
                            bool foundChild = false;
                            // Field names come from the root element's type. GetRuntimeFields
                            // includes non-public fields, so private fields that point at child
                            // controls can match too.
                            var allMemberBindings = parentElement.GetType().GetRuntimeFields().Where<FieldInfo>(w => w.Name.ToLower().Contains(containsStringName.ToLower())).GetList();

                            foreach (var childMember in allMemberBindings)
                            {
                                var value = childMember.GetValue(parentElement);
                                // == on object compares references, so only the very same instance
                                // counts, not an equal one.
                                if (value is T && value == item)
                                {
                                    foundChild = true;
                                    break;
                                }
                            }

                            if (!foundChild)
                                continue;
                        }

                        var tFound = (T)item;
                        result.Add(tFound);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Each recursion level has its own catch, so a failure inside one child's subtree
                // stops only that subtree, and the caller still gets the list gathered so far.
                LogManager.WriteAll(ex.Message, ex.StackTrace, Standard.Models.Diagnostics.LogMessageType.Error);
                return result;
            }
        }


        /// <summary>
        /// Return all children of specified type in the visual tree
        /// </summary>
        public static List<T> FindVisualChildren<T>(this VisualElement parentElement, VisualElement whereSearch,
                                              string containsStringName = null, List<T> result = null)
        {
            result = result ?? new List<T>();

            try
            {
                var props = ((Object)whereSearch).GetType().GetRuntimeProperties();
                var contentProperty = props.FirstOrDefault(w => w.Name == "Content");
                var childrenProperty = props.FirstOrDefault(w => w.Name == "Children");

                if (childrenProperty == null)
                {
                    if (contentProperty != null)
                    {
                        var content = contentProperty.GetValue(whereSearch);
                        if ((content is VisualElement somewhereGoodSearch))
                            FindVisualChildren(parentElement, somewhereGoodSearch, containsStringName, result);
                        if (content is T && (string.IsNullOrEmpty(containsStringName) || parentElement.GetType().GetRuntimeFields().Any(f => f.Name.ToLower().Contains(containsStringName.ToLower()) && f.GetValue(parentElement) == content)))
                            result.Add((T)content);
                    }
                    return result;
                }

                IEnumerable childrens;

                childrens = (childrenProperty.GetValue(whereSearch)) as IEnumerable;

                foreach (var item in childrens)
                {
                    // Only VisualElements are descended into. An item that matches T but is not a
                    // VisualElement is still added, but its children are not searched.
                    if (item is VisualElement element)
                        FindVisualChildren(parentElement,element, containsStringName, result);

                    if (item is T)
                    {
                        if (!string.IsNullOrEmpty(containsStringName))
                        {
                            bool foundChild = false;
                            var allMemberBindings = parentElement.GetType().GetRuntimeFields().Where<FieldInfo>(w => w.Name.ToLower().Contains(containsStringName.ToLower())).GetList();

                            foreach (var childMember in allMemberBindings)
                            {
                                var value = childMember.GetValue(parentElement);
                                if (value is T && value == item)
                                {
                                    foundChild = true;
                                    break;
                                }                                        
                            }

                            if (!foundChild)
                                continue;
                        }

                        var tFound = (T)item;
                        result .Add(tFound);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                LogManager.WriteAll(ex.Message, ex.StackTrace, Standard.Models.Diagnostics.LogMessageType.Error);
                return result;
            }
        }
    }
}
