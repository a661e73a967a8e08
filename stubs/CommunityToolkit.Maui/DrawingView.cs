// Stand-in for CommunityToolkit.Maui's DrawingView: it keeps the strokes drawn on it and draws them
// into a PNG with SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui.Views
{
    public class DrawingView : View
    {
        public Color LineColor { get; set; } = Colors.Black;

        public float LineWidth { get; set; } = 5;

        public bool IsMultiLineModeEnabled { get; set; }

        /// <summary>
        /// The strokes drawn, each the points that the finger passed through.
        /// </summary>
        public List<List<PointF>> Lines { get; } = new List<List<PointF>>();

        public void Clear()
        {
            Lines.Clear();
        }

        /// <summary>
        /// Draws the strokes, scaled to fit the given size, and answers them as PNG; null when
        /// nothing is drawn.
        /// </summary>
        public Task<Stream> GetImageStream(double desiredWidth, double desiredHeight)
        {
            var points = Lines.SelectMany(line => line).ToList();
            if (points.Count == 0)
                return Task.FromResult<Stream>(null);

            float left = points.Min(p => p.X), top = points.Min(p => p.Y);
            float width = Math.Max(points.Max(p => p.X) - left, 1), height = Math.Max(points.Max(p => p.Y) - top, 1);
            // Half a line's width stays free at each edge so that no stroke is cut off.
            float scale = Math.Min(((float)desiredWidth - LineWidth) / width, ((float)desiredHeight - LineWidth) / height);

            LineColor.ToRgba(out byte red, out byte green, out byte blue, out byte alpha);
            using var bitmap = new SKBitmap((int)desiredWidth, (int)desiredHeight);
            using var canvas = new SKCanvas(bitmap);
            using var paint = new SKPaint
            {
                Color = new SKColor(red, green, blue, alpha),
                StrokeWidth = LineWidth,
                Style = SKPaintStyle.Stroke,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
                IsAntialias = true
            };
            SKPoint Place(PointF point) => new SKPoint(LineWidth / 2 + (point.X - left) * scale, LineWidth / 2 + (point.Y - top) * scale);

            canvas.Clear(SKColors.Transparent);
            foreach (var line in Lines.Where(line => line.Count > 0))
            {
                using var path = new SKPath();
                path.MoveTo(Place(line[0]));
                // From the first point too, so that a stroke of one point (a tap) leaves a dot.
                foreach (var point in line)
                    path.LineTo(Place(point));
                canvas.DrawPath(path, paint);
            }

            var stream = new MemoryStream();
            bitmap.Encode(stream, SKEncodedImageFormat.Png, 100);
            stream.Position = 0;
            return Task.FromResult<Stream>(stream);
        }
    }
}
