namespace NativeCapture;

// The two value types the capture interfaces pass to native code. Both travel as 32-bit integers.

/// <summary>
/// A value that ICaptureEvents.OnInitialized reports.
/// </summary>
internal enum laxDGlY1cSThNRnsiaG : int
{
}

/// <summary>
/// The kind of capture that ICaptureDeviceFactory creates a session or device list for.
/// </summary>
internal enum CaptureKind : int
{
}
