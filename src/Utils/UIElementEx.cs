/*
 * Helpers for WPF layout rounding at a given DPI scale and for reading an element's first adorner.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interop;

namespace IOTClient.Utils
{
	public class UIElementEx
	{
		/// <summary>
		/// Snaps value to device pixels: at scale 1.5, 10.3 gives round(15.45)=15, then 15/1.5=10;
		/// a NaN, infinite or near-MaxValue result falls back to value.
		/// </summary>
		public static double RoundLayoutValue(double value, double dpiScale)
		{
			double rounded;
			if (!DoubleUtil.AreClose(dpiScale, 1))
			{
				rounded = Math.Round(value * dpiScale) / dpiScale;
				if ((DoubleUtil.IsNaN(rounded) || double.IsInfinity(rounded)) || DoubleUtil.AreClose(rounded, double.MaxValue))
				{
					rounded = value;
				}
			}
			else
			{
				rounded = Math.Round(value);
			}
			return rounded;
		}

		/// <summary>
		/// Gives null unless d is a FrameworkElement whose adorner layer's first adorner is a T.
		/// </summary>
		public static T GetAdorner<T>(DependencyObject d) where T : class
		{
			FrameworkElement reference = d as FrameworkElement;
			if (reference != null)
			{
				AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(reference);
				if (adornerLayer != null)
				{
					Adorner[] adorners = adornerLayer.GetAdorners(reference);
					if ((adorners != null) && (adorners.Count<Adorner>() > 0))
					{
						return (adorners.FirstOrDefault<Adorner>() as T);
					}
				}
			}
			return default(T);
		}
	}
}
