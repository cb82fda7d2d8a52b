/*
 * Declares the COM interfaces and one struct used to talk to a native capture component: a factory
 * creates sessions and device lists, sessions are driven through start, pause, resume, stop and
 * flush calls, and ICaptureEvents is the callback side that native code calls into. Each Guid must
 * match the native interface ID, and method order must match the native vtable, since
 * IUnknown-based interfaces are called by slot.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NativeCapture;

internal partial class CaptureHost
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public CaptureHost()
    {
    }

    #region 组件

    [Guid("CE1ABBC9-79D3-4CB1-B86E-C7C8FE26CF55")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICaptureSession
    {
        /// <summary>
        /// PreserveSig hands back the raw HRESULT instead of throwing, so callers must test each
        /// returned int; bool parameters on COM interface methods marshal as 2-byte VARIANT_BOOL by
        /// default.
        /// </summary>
        [PreserveSig]
        int StartCapture([MarshalAs(UnmanagedType.BStr)] string p0, bool p1, [MarshalAs(UnmanagedType.BStr)] string p2, int p3, bool p4, float p5, float p6);

        [PreserveSig]
        int SetOutputPath([MarshalAs(UnmanagedType.BStr)] string p0);

        [PreserveSig]
        int SetSourceName([MarshalAs(UnmanagedType.BStr)] string p0, [MarshalAs(UnmanagedType.BStr)] string p1, bool p2);

        [PreserveSig]
        int Pause();

        [PreserveSig]
        int Resume();

        [PreserveSig]
        int Stop();

        [PreserveSig]
        int Flush();

        [PreserveSig]
        int GetStatistics(out CaptureStatistics p0, out CaptureStatistics p1);
    }

    [Guid("37FDFE04-DF59-4555-ABF0-616764D5835C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDisplayInfo
    {
        [PreserveSig]
        int SetResolution(int p0, int p1);

        [PreserveSig]
        int GetWindowHandle(out IntPtr p0);

        [PreserveSig]
        int Activate();
    }

    [Guid("B9260913-0335-4E66-8C70-0568293EAD50")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IMediaWriter
    {
        [PreserveSig]
        int SetFileName([MarshalAs(UnmanagedType.BStr)] string p0);

        [PreserveSig]
        int SetBitrate(long p0);

        [PreserveSig]
        int SetCodec([MarshalAs(UnmanagedType.BStr)] string p0);

        [PreserveSig]
        int GetEncoderState(out long p0, out long p1, out bool p2, out bool p3, out bool p4);

        [PreserveSig]
        int BindTarget(IntPtr p0, int p1);

        [PreserveSig]
        int Start();

        /// <summary>
        /// With PreserveSig this uint is the method's real return value rather than an HRESULT, so
        /// no failure code is available from it.
        /// </summary>
        [PreserveSig]
        uint GetFrameCount();

        [PreserveSig]
        uint GetDroppedFrames();

        [PreserveSig]
        int SetRegion(uint p0, uint p1, uint p2, uint p3);

        [PreserveSig]
        int WriteSample(IntPtr p0, int p1, long p2, long p3, out bool p4);
    }

    [Guid("BA1164FC-5183-45AF-AC16-05413E12972C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDeviceList
    {
        [PreserveSig]
        uint GetSessionCount();

        [PreserveSig]
        uint GetCount();

        [PreserveSig]
        int GetDeviceName(uint p0, [MarshalAs(UnmanagedType.BStr)] out string p1);

        [PreserveSig]
        int GetDeviceId(uint p0, [MarshalAs(UnmanagedType.BStr)] out string p1);

        [PreserveSig]
        int GetDeviceVolume(uint p0, ref float p1);
    }

    [Guid("795B1614-71DD-464B-9B2C-809C978542E1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAudioLevels
    {
        [PreserveSig]
        int GetMasterVolume(ref float p0);

        [PreserveSig]
        int GetMuteAndVolume(ref bool p0, ref float p1);

        [PreserveSig]
        int SetVolume(bool p0, float p1);
    }

    /// <summary>
    /// Without PreserveSig, a .NET implementation of these void methods reports an exception thrown
    /// inside it back to native code as a failing HRESULT.
    /// </summary>
    [Guid("87524C71-CD9B-4327-96D2-302751A11F91")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICaptureEvents
    {
        void OnInitialized(uint p0, uint p1, int p2, laxDGlY1cSThNRnsiaG p3, [MarshalAs(UnmanagedType.BStr)] string p4, int p5, bool p6);

        void OnError(int p0);

        void OnProgress(long p0);
    }

    [Guid("E1D3A706-F753-44EC-BE3A-2559D969AE2F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IOptionSetter
    {
        [PreserveSig]
        int SetFlags(int p0);
    }

    /// <summary>
    /// Sequential layout fixes field order to match the native struct, so fields must not be
    /// reordered or resized.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CaptureStatistics
    {
        internal long FramesCaptured;

        internal long FramesDropped;

        internal long BytesWritten;

        internal ulong DurationTicks;

        internal ulong AudioBytes;

        internal ulong VideoBytes;

        internal ulong PeakMemory;

        /// <summary>
        /// With default packing this 4-byte field sits at offset 56 and is followed by 4 bytes of
        /// padding so StartTicks aligns to 64, giving an 80-byte struct.
        /// </summary>
        internal uint ErrorCount;

        internal ulong StartTicks;

        internal ulong EndTicks;
    }

    [Guid("14508A70-EAA4-429D-B7E9-1A20BA55544F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface ICaptureDeviceFactory
    {
        [PreserveSig]
        int CreateSession(CaptureKind p0);

        [PreserveSig]
        int CreateDeviceList(CaptureKind p0, out IDeviceList p1);
    }

    [Guid("6E1BDC8B-4569-4E02-B870-BA7FAFA5DCC7")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IRefreshable
    {
        /// <summary>
        /// Lacking PreserveSig, a failing HRESULT from Refresh is turned into a thrown exception on
        /// the .NET side.
        /// </summary>
        void Refresh();
    }

    #endregion
}
