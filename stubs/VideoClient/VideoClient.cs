// Stand-in for VideoClient, the native video renderer, which is not rebuilt: it keeps the values
// and layouts it is given and draws nothing.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Clt;
using ViewPortRendering;

namespace VideoClient
{
    public enum ImageRenderingSmoothingFlags
    {
        Low,
        High,
    }

    public class VcaDrawingSettings
    {
    }

    public class ViewPort
    {
        public ViewPort(Rect position)
        {
            Position = position;
        }

        /// <summary>The viewport's rectangle in normalised scene units.</summary>
        public Rect Position { get; }
    }

    public class ViewPorts : Dictionary<int, ViewPort>
    {
    }

    public class ViewPortSources : Dictionary<int, ViewPortSource>
    {
    }

    public class ViewPortWindowRender : IDisposable
    {
        public IntPtr Window { get; private set; }
        public ViewPorts ViewPorts { get; private set; }
        public ViewPortSources Sources { get; private set; }
        public ITimeZone TimeZone { get; private set; }
        public int Screens { get; private set; }
        public bool Transformed { get; private set; }
        public VcaDrawingSettings VcaDrawingSettings { get; private set; }
        public uint MaxFrameRate { get; private set; }
        public ImageRenderingSmoothingFlags Smoothing { get; private set; }
        public Color BackgroundColor { get; private set; }
        public Size ScaleFactor { get; private set; }
        public Size Size { get; private set; }
        public bool Paused { get; private set; }
        public int Redraws { get; private set; }
        public bool IsDisposed { get; private set; }

        public void Initialize(IntPtr hwnd)
        {
            Window = hwnd;
        }

        public void Redraw()
        {
            Redraws++;
        }

        public void Resize(int width, int height)
        {
            Size = new Size(width, height);
        }

        public void PauseAll(bool pause)
        {
            Paused = pause;
        }

        public void UpdateViewPorts(ViewPorts viewPorts, ViewPortSources sources)
        {
            ViewPorts = viewPorts;
            Sources = sources;
        }

        public void SetTimeZone(ITimeZone timeZone)
        {
            TimeZone = timeZone;
        }

        public void SetScreenConfig(int screens, bool transformed)
        {
            Screens = screens;
            Transformed = transformed;
        }

        public void SetVcaDrawingSettings(VcaDrawingSettings settings)
        {
            VcaDrawingSettings = settings;
        }

        public void SetMaxFrameRate(uint maxFrameRate)
        {
            MaxFrameRate = maxFrameRate;
        }

        public void SetSmoothing(ImageRenderingSmoothingFlags smoothing)
        {
            Smoothing = smoothing;
        }

        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
        }

        public void SetScaleFactor(double x, double y)
        {
            ScaleFactor = new Size(x, y);
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
