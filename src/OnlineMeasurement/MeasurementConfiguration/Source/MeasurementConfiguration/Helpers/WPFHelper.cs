/*
 * Walks WPF visual trees and attaches dialogs to a host owner window. FindAncestor climbs parents
 * starting from the element itself, FindChild searches descendants depth-first, and
 * SetFrameAsOwner sets a window's owner handle from a registered service.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using torneTec.Common;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Common.Types.Utilities;
using torneTec.Common.WindowServices;

namespace torneTec.MeasurementConfiguration.Helpers
{
    internal static class WPFHelper
    {
        public static T FindAncestor<T>(this DependencyObject current)
            where T : DependencyObject
        {
            // The starting element is tested first, so an element already of type T returns
            // itself.
            do
            {
                if (current is T)
                {
                    return (T)current;
                }

                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);

            return null;
        }

        public static T FindChild<T>(DependencyObject current)
            where T : DependencyObject
        {
            // Each child is tested before its own subtree is searched, so the first match in
            // depth-first order wins, not the shallowest one.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
            {
                var child = VisualTreeHelper.GetChild(current, i);
                if (child is T)
                {
                    return (T)child;
                }

                var ancestor = FindChild<T>(child);
                if (ancestor != null)
                {
                    return ancestor;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Get the UI frame handle, and assign it as the owner window to the WPF dialog.
        /// </summary>
        /// <param name="dialogWindow"></param>
        public static void SetFrameAsOwner(this Window dialogWindow)
        {
            var ownerWindowProvider = ServiceAccess.GetService<IOwnerWindowProvider>();
            // Without a registered provider the dialog is left with no owner.
            if (ownerWindowProvider != null)
            {
                var helper = new WindowInteropHelper(dialogWindow);
                // The provider supplies a window handle, so the owner is set through
                // WindowInteropHelper rather than through Window.Owner.
                helper.Owner = ownerWindowProvider.GetDefaultOwnerWindowHandle();
            }
        }
    }
}
