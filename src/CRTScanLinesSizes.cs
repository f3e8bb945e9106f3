using System;

/// <summary>
/// The height in pixels of the CRT scan lines.
/// </summary>
[Serializable]
public enum CRTScanLinesSizes{
	
	/// <summary>
	/// Each value is the height in pixels, as the summary says, so casting to int gives the size
	/// directly.
	/// </summary>
	S32 	= 32,
	S64 	= 64,
	S128 	= 128,
	S256 	= 256,
	S512 	= 512,
	S1024 	= 1024
}
