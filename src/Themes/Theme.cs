/*
 * Walks the visual tree below the given element depth-first and passes each descendant to
 * Utility.Refresh. The `as` cast yields null for children that are not FrameworkElements.
 */
using System.Windows;
using System.Windows.Media;
using IOTClient.Controls;

namespace IOTClient.Themes
{
    /// <summary>
    /// 应用程序主题类
    /// </summary>
    public class Theme
    {
        #region 【切换主题功能】

        /// <summary>
        /// 切换主题
        /// </summary>
        /// <param name="myVisual"></param>
        public static void Switch(System.Windows.Media.Visual myVisual)
        {

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(myVisual); i++)
            {
                // 获取到对应的元素
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(myVisual, i);
                if (childVisual != null)
                {
                    // 切换主题
                    Utility.Refresh(childVisual as FrameworkElement);
                    // Recursion follows the child's own refresh, so each parent is refreshed
                    // before its children.
                    Switch(childVisual);
                }
            }
        }
        #endregion

    }
}
