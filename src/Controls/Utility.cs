using System.Windows;

namespace IOTClient.Controls
{
    public class Utility
    {
        /// <summary>
        /// Makes an element pick up changed theme resources again. A null element is skipped.
        /// </summary>
        public static void Refresh(FrameworkElement element)
        {
            if (element == null)
                return;
            element.InvalidateProperty(FrameworkElement.StyleProperty);
            element.InvalidateVisual();
        }
    }
}
