/*
 * Holds a tree of named visual pieces for one chart element, where each entry is either a
 * FrameworkElement or a nested ChartVisual. Adding, replacing or removing an entry takes the old
 * FrameworkElement out of its parent panel, so the same element can be placed elsewhere later.
 * ReplaceElements merges a newly built tree into this one key by key. It swaps FrameworkElements
 * at the same panel index, so their drawing order is kept, and it recurses into nested
 * ChartVisuals. Detach empties a whole tree and pulls its elements out of their panels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ComponentArt.Silverlight.DataVisualization.Charting {
    internal class ChartVisual {
        private Dictionary<string, object> elements = new Dictionary<string,object>();
        public ChartVisual() {
        }

        public ChartVisual(FrameworkElement visualElement) {
            this.Add("Child", visualElement);
        }

        public int Count {
            get { return this.elements.Count; }
        }

        public object ObjectShown {
            get;
            set;
        }


        /// <summary>
        /// When the key is already taken, the element it held is detached first; that old value is
        /// cast to FrameworkElement.
        /// </summary>
        public void Add(string name, FrameworkElement visualElement) {
            object ele;
            if (this.elements.TryGetValue(name, out ele)) {
                Utils.Detach((FrameworkElement)ele); // so it could be reused on another visual
                this.elements[name] = visualElement;
            } else
                this.elements.Add(name, visualElement);
        }

        /// <summary>
        /// Any existing entry under the name is removed and detached first, so passing a null child
        /// works as a removal.
        /// </summary>
        public void Add(string name, ChartVisual childChartVisual) {
            object obj;
            if (this.elements.TryGetValue(name, out obj))
                this.Remove(name);
            if (childChartVisual != null)
                this.elements.Add(name, childChartVisual);
        }

        /// <summary>
        /// A missing key does nothing; a FrameworkElement leaves its parent, a nested ChartVisual
        /// detaches its whole subtree, and then the key is dropped.
        /// </summary>
        public void Remove(string key) {
            object element = null;
            if (this.elements.TryGetValue(key, out element)) {
                if (element is FrameworkElement) {
                    Utils.Detach(element as FrameworkElement);
                } else if (element is ChartVisual) {
                    (element as ChartVisual).Detach();
                }

                this.elements.Remove(key);
            }
        }

        /// <summary>
        /// Drops the first key whose value equals the given visual; unlike Remove, the entry is not
        /// detached from any panel.
        /// </summary>
        public void Delete(ChartVisual cVisual) {
            string keyToRemove = null;
            foreach (KeyValuePair<string, object> p in this.elements) {
                if (object.Equals(p.Value, cVisual)) {
                    keyToRemove = p.Key; break;
            }
            }
            if (keyToRemove != null)
                this.elements.Remove(keyToRemove);
        }

        /// <summary>
        /// Works depth-first: each FrameworkElement whose parent is a Panel is removed from it,
        /// nested ChartVisuals detach recursively, and only after the loop are the entries cleared,
        /// since a Dictionary cannot change while it is enumerated.
        /// </summary>
        public void Detach() {
            if (this.elements == null || this.elements.Count == 0)
                return;

            foreach(KeyValuePair<string, object> p in this.elements) {
                FrameworkElement oldVisualElement = p.Value as FrameworkElement;
                if (oldVisualElement != null) {
                    Panel oldPanel = oldVisualElement.Parent as Panel;
                    if (oldPanel != null)
                    oldPanel.Children.Remove(oldVisualElement);
                } else {
                    ChartVisual cv = p.Value as ChartVisual;
                    if (cv != null)
                        cv.Detach();
                }}

            this.elements.Clear();
        }

        /// <summary>
        /// Keys in both trees take the new value, with old elements swapped or merged; keys only
        /// here are removed with detaching; keys only in newVisual are added as they are.
        /// </summary>
        internal void ReplaceElements(ChartVisual newVisual) {
            if (newVisual == this)
                return;

            System.Collections.ObjectModel.Collection<string> foundKeys = new System.Collections.ObjectModel.Collection<string>();

            foreach (KeyValuePair<string, object> p in newVisual.elements) {
                object oldElement;
                if (this.elements.TryGetValue(p.Key, out oldElement)) {
                    if (oldElement is ChartVisual) {
                        foundKeys.Add(p.Key);
                        (oldElement as ChartVisual).ReplaceElements(p.Value as ChartVisual);
                    } else if (oldElement is FrameworkElement) {
                        foundKeys.Add(p.Key);
                        this.Replace(oldElement as FrameworkElement, p.Value as FrameworkElement);
                    }

                    this.elements[p.Key] = p.Value;
                }
            }

            // remove all elements in this.elements that are not in newVisual.elements
            {
                // Keys are gathered first and removed afterwards because the dictionary cannot
                // change while it is being enumerated.
                System.Collections.ObjectModel.Collection<string> toRemove = new System.Collections.ObjectModel.Collection<string>();
                foreach (KeyValuePair<string, object> p in this.elements) {
                    if (!foundKeys.Contains(p.Key))
                        toRemove.Add(p.Key);
                }
                foreach (string key in toRemove)
                    this.Remove(key);
            }

            // add all elements in newVisual.elements that are not in this.elements
            {
                foreach (KeyValuePair<string, object> p in newVisual.elements) {
                    if (!foundKeys.Contains(p.Key))
                        this.elements.Add(p.Key, p.Value);
                }
            }
        }

        /// <summary>
        /// Returns false and changes nothing when oldElement is not inside a Panel.
        /// </summary>
        private bool Replace(FrameworkElement oldElement, FrameworkElement newElement) {
            if (oldElement == newElement)
                return true;

            Panel panel = oldElement.Parent as Panel;
            if (panel != null) {
                UIElementCollection panelElements = panel.Children;
                int index = panelElements.IndexOf(oldElement);
                if (index >= 0) {
                    panelElements.RemoveAt(index);
                    panelElements.Insert(index, newElement);

                    return true;
                }
            }

            return false;
        }

        internal object this[string key] {
            get {
                object element = null;
                if (this.elements.TryGetValue(key, out element))
                    return element;
                else
                    return null;
            }
            // Storing the element a key already holds does nothing; otherwise the previous
            // FrameworkElement is detached before the new value is stored.
            set {
                object current = null;
                if (this.elements.TryGetValue(key, out current)) {
                    FrameworkElement fwElement = current as FrameworkElement;
                    if (fwElement == value)
                        return; // we don't have to do anything
                    Utils.Detach(fwElement);
                }
                this.elements[key] = value;
            }
        }
        
        /// <summary>
        /// Recurses into nested ChartVisuals; count rises after each entry and the loop stops once
        /// it passes 50, so at most 51 entries per level are visited.
        /// </summary>
        internal void Dump(int depth) {
            string head = "";
            for (int i = 0; i < depth; i++)
                head += "  ";
            int count = 0;
            foreach (KeyValuePair<string, object> p in this.elements) {
                if (p.Value is ChartVisual)
                    (p.Value as ChartVisual).Dump(depth + 1);
                if (++count > 50)
                    break;
            }
        }

    }
}
