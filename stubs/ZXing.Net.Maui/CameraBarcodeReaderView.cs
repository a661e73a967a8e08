// Stand-in for ZXing.Net.Maui's camera barcode reader: it stands for the phone's camera. A frame
// handed to it is decoded with ZXing.Net, and what is found is raised through BarcodesDetected.
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using ZXing.Net.Maui;

namespace ZXing.Net.Maui
{
    public class BarcodeResult
    {
        public string Value { get; init; }
    }

    public class BarcodeDetectionEventArgs : EventArgs
    {
        public BarcodeDetectionEventArgs(BarcodeResult[] results)
        {
            Results = results;
        }

        public BarcodeResult[] Results { get; }
    }
}

namespace ZXing.Net.Maui.Controls
{
    public class CameraBarcodeReaderView : View
    {
        private readonly BarcodeReaderGeneric _reader = new BarcodeReaderGeneric();

        public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

        /// <summary>
        /// Takes one camera frame: one byte of grey a pixel, row by row.
        /// </summary>
        public void OnFrame(byte[] grey, int width, int height)
        {
            var found = _reader.DecodeMultiple(new RGBLuminanceSource(grey, width, height, RGBLuminanceSource.BitmapFormat.Gray8));
            if (found != null)
                BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(found.Select(r => new BarcodeResult { Value = r.Text }).ToArray()));
        }
    }
}
