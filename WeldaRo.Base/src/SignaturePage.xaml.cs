/*
 * Turns a drawn signature into a Base64 string of a 300 by 300 image and raises it through
 * PageDisapearing. An empty pad gets an alert instead, and a null image stream raises nothing.
 */
using System;
using Microsoft.Maui.Controls;

namespace WeldaRo.Base;

public partial class SignaturePage : ContentPage
{
	public event Action<string> PageDisapearing;
	public SignaturePage()
	{
		InitializeComponent();
	}
	
	private async void OnSaveClicked(object sender, EventArgs e)
	{
		if (SignaturePad.Lines == null || SignaturePad.Lines.Count == 0)
		{
			await DisplayAlert("Signature", "Please sign first.", "OK");
			return;
		}

		using var imageStream = await SignaturePad.GetImageStream(300, 300);
		if (imageStream != null)
		{
			// Convert the stream to a byte array
			byte[] imageBytes = new byte[imageStream.Length];
			// The buffer is sized from the stream's Length, and every byte is read in before the
			// data is encoded.
			await imageStream.ReadExactlyAsync(imageBytes, 0, (int)imageStream.Length);
			PageDisapearing?.Invoke(Convert.ToBase64String(imageBytes));
		}
	}
    
	private void OnClearClicked(object sender, EventArgs e)
	{
		SignaturePad.Clear();
	}
}
