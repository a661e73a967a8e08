using System;
using Microsoft.Maui.Controls;
using ZXing.Net.Maui;

namespace WeldaRo.Base;

public partial class QRPage : ContentPage
{
	public event Action<string> PageDisapearing;
	private bool _read;

	public QRPage()
	{
		InitializeComponent();
	}

	private void OnBarcodesDetected(object sender, BarcodeDetectionEventArgs e)
	{
		// The camera keeps sending frames until the page closes: only the first code read is handed on.
		if (_read || e.Results.Length == 0)
			return;

		_read = true;
		// Frames arrive off the main thread; subscribers close the page, so they run on it.
		Dispatcher.Dispatch(() => PageDisapearing?.Invoke(e.Results[0].Value));
	}
}
