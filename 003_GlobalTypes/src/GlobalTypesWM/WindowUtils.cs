using System;
using System.Windows.Forms;

namespace GlobalTypesWM
{
	/// <summary>
	/// Работа с окнами
	/// </summary>
	public static class WindowUtils
	{
		/// <summary>
		/// Разворачивает форму на весь экран: без рамки и заголовка, по границам экрана
		/// </summary>
		public static void SetFullScreen(IntPtr handle)
		{
			Form form = Control.FromHandle(handle) as Form;
			if (form == null)
				return;
			if (form.FormBorderStyle != FormBorderStyle.None)
				form.FormBorderStyle = FormBorderStyle.None;
			if (form.Bounds != Screen.PrimaryScreen.Bounds)
				form.Bounds = Screen.PrimaryScreen.Bounds;
		}
	}
}
