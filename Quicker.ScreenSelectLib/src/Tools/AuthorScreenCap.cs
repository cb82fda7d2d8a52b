/*
 * Declares COM interop types for a native screen recorder. The managed side calls
 * IScreenCaptureControl with a capture rectangle, output file and audio device. Progress, log
 * text, completion and errors come back through an IScreenCaptureCallback passed to Initialize.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Quicker.ScreenSelectLib.Tools
{
    internal class AuthorScreenCap
    {
        /// <summary>
        /// The unchecked cast is needed because 0x9E970000 exceeds int.MaxValue. It becomes a
        /// negative int, which has the HRESULT failure bit set.
        /// </summary>
        internal const int ScreenCaptureRecordingErrorHResultBase = unchecked((int)0x9E970000);

        [ComImport]
        [Guid("58037FDA-69A8-47DD-84B0-95EC3AF7B7D8")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IScreenCaptureControl
        {
            /// <summary>
            /// PreserveSig returns the native HRESULT as an int instead of turning failures into
            /// exceptions, so callers must check the result of Initialize, Start and Stop
            /// themselves.
            /// </summary>
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Initialize(
                [In] IScreenCaptureCallback callback,
                [In, MarshalAs(UnmanagedType.BStr)] string filename,
                int left,
                int right,
                int top,
                int bottom,
                bool showCursor,
                [In, MarshalAs(UnmanagedType.BStr)] string audioInputDevice
            );

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Start();
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Stop();
        }

        [ComImport]
        [Guid("EFEBD47E-056E-401D-AE28-803E7755DFD0")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IScreenCaptureCallback
        {
            void OnLog([In, MarshalAs(UnmanagedType.BStr)] string logString);
            void OnSampleTime(long llRecordedFrameTime);
            void OnComplete(int hr);
            void OnRecordingError(ScreenCaptureRecordingErrorType recordingErrorType);
        }


        /// <summary>
        /// Members take the values 0 upward in declaration order, so NoError is 0, and LastError is
        /// the final member after UnknownError.
        /// </summary>
        internal enum ScreenCaptureRecordingErrorType
        {
            NoError,
            InputAudioDeviceDisconnected,
            PlaybackAudioDeviceDisconnected,
            AudioServiceNotRunning,
            GenericAudioDeviceError,
            GenericVideoDeviceError,
            EncodingError,
            UnknownError,
            LastError
        }
    }
}
