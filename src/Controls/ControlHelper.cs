/*
 * Extension method that searches a visual tree depth-first and returns the first descendant of
 * type T, or null when there is none or the start node is null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WebAxsW.Controls
{
		public static class ControlHelper
		{
				public static T FindChild<T>(this DependencyObject o) where T : DependencyObject
				{
						if (o == null) {
								return null;
						}
						int childCount = VisualTreeHelper.GetChildrenCount(o);
						for (int i = 0; i < childCount; i++) {
								DependencyObject child = VisualTreeHelper.GetChild(o, i);
								if (child is T) {
										return (T)child;
								}
								// Recursing before the next sibling means a deep match in an
								// earlier branch wins; the start node itself is never tested.
								T ret = FindChild<T>(child);
								if (ret != null) {
										return ret;
								}
						}
						return null;
				}
		}
}
