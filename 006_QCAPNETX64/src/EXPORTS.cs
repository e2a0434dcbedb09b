/*
 * Declares the managed callback signatures and integer codes used to talk to a native capture,
 * streaming and medical-imaging library from 64-bit .NET code. Each delegate describes a function
 * the native side calls into, with handles, buffers and user data passed as UInt64 addresses and
 * text marshaled as strings, and each handler hands a ReturnOfCallbackEnum back to the native
 * caller. The enums name the codes those calls exchange; several are bit masks combined with OR,
 * and some give two names to one value.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security;

namespace QCAP.NET.X64
{
    public partial class EXPORTS
    {

        /// <summary>
        /// StdCall only fixes the convention for the function pointer the marshaler builds from an
        /// instance. On x64 there is one native convention, so it has no effect there. The managed
        /// delegate instance must stay referenced for as long as native code may call it, or the
        /// garbage collector can reclaim it and leave a dangling pointer. bVideoIsInterleaved is a
        /// UInt32, not a bool, so test it against zero.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_CLIENT_CONNECTED_CALLBACK(UInt64 pClient, UInt32 iSessionNum, UInt32 nVideoEncoderFormat, UInt32 nVideoWidth, UInt32 nVideoHeight, UInt32 bVideoIsInterleaved, Double dVideoFrameRate, UInt32 nAudioEncoderFormat, UInt32 nAudioChannels, UInt32 nAudioBitsPerSample, UInt32 nAudioSampleFrequency, UInt64 pUserData);

        /// <summary>
        /// pCommand is a bare address of nCommandSize bytes. A handler reads it with
        /// Marshal.Copy(new IntPtr((long)pCommand), bytes, 0, (int)nCommandSize). The cast to int
        /// throws or wraps above int.MaxValue, depending on checked context.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_CLIENT_PELCO_COMMAND_CALLBACK(UInt64 pClient, UInt32 iSessionNum, UInt64 pCommand, UInt32 nCommandSize, UInt64 pUserData);

        /// <summary>
        /// Same parameter list as the Pelco callback, but it is a distinct delegate type. A shared
        /// handler method needs a separate delegate instance of each type, and each instance must
        /// be kept alive.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_CLIENT_VISCA_COMMAND_CALLBACK(UInt64 pClient, UInt32 iSessionNum, UInt64 pCommand, UInt32 nCommandSize, UInt64 pUserData);

        /// <summary>
        /// The attribute sets no CharSet, so pszFilePathName is marshaled from a null-terminated
        /// ANSI string. Characters outside the system code page may not round-trip into the managed
        /// path.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_CLIENT_SNAPSHOT_DONE_CALLBACK(UInt64 pClient, UInt32 iSessionNum, String pszFilePathName, UInt64 pUserData);

        /// <summary>
        /// Carries both the snapshot's path and its encoded bytes as an address plus length. A
        /// handler that wants the bytes copies them out the same way as the command buffers.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_CLIENT_SNAPSHOT_STREAM_CALLBACK(UInt64 pClient, UInt32 iSessionNum, String pszFilePathName, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_CLIENT_RECORD_DONE_CALLBACK(UInt64 pClient, UInt32 iSessionNum, String pszFilePathName, UInt64 pUserData);

        /// <summary>
        /// nErrorStatus is passed through as a raw UInt32. The signature ties it to no enum, so
        /// compare it only against codes known from the native side.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_CLIENT_RECORD_FAIL_CALLBACK(UInt64 pClient, UInt32 iSessionNum, String pszFilePathName, UInt32 nErrorStatus, UInt64 pUserData);

        /// <summary>
        /// Status and code arrive as two separate UInt32 values. This callback carries no path,
        /// unlike the record-fail callback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_CLIENT_FAIL_CALLBACK(UInt64 pClient, UInt32 iSessionNum, UInt32 nErrorStatus, UInt32 nErrorCode, UInt64 pUserData);

        /// <summary>
        /// Unlike the client-connected callback, this one carries no encoder-format arguments, only
        /// geometry, frame rate and PCM-style audio parameters per stream, plus stream and program
        /// identifiers.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_CLIENT_MEDIAINFO_CALLBACK(UInt64 pClient, UInt32 nTotalStreams, UInt32 iStreamNum, UInt32 nStream_PID, UInt32 nProgram_PID, UInt32 nVideoWidth, UInt32 nVideoHeight, UInt32 bVideoIsInterleaved, Double dVideoFrameRate, UInt32 nAudioChannels, UInt32 nAudioBitsPerSample, UInt32 nAudioSampleFrequency, UInt64 pUserData);

        /// <summary>
        /// pszProperty is marshaled as a string, but pszValue arrives as a raw UInt64 address. In
        /// the SET variant both are String. Any reply text has to go through that address with
        /// Marshal methods, and the signature gives no buffer length.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_SERVER_GET_CUSTOM_PROPERTY_CALLBACK(UInt64 pServer, UInt32 iSessionNum, String pszProperty, UInt64 pszValue, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_SERVER_SET_CUSTOM_PROPERTY_CALLBACK(UInt64 pServer, UInt32 iSessionNum, String pszProperty, String pszValue, UInt64 pUserData);

        /// <summary>
        /// A single entry point for PTZ on broadcast sessions. How dParam1 to dParam3 are read
        /// depends on nCommand, which is a raw UInt32.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_SERVER_PTZ_COMMAND_CALLBACK(UInt64 pServer, UInt32 iSessionNum, UInt32 nCommand, Double dParam1, Double dParam2, Double dParam3, UInt64 pUserData);

        /// <summary>
        /// Delivers incoming audio frames for one session. The format fields describe the bytes at
        /// pFrameBuffer, and dSampleTime gives their timestamp.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_SERVER_BACKCHANNEL_CALLBACK(UInt64 pServer, UInt32 iSessionNum, UInt32 nBackChannelID, UInt32 nAudioEncoderFormat, UInt32 nAudioChannels, UInt32 nAudioBitsPerSample, UInt32 nAudioSampleFrequency, Double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_SERVER_SNAPSHOT_DONE_CALLBACK(UInt64 pServer, UInt32 iSessionNum, String pszFilePathName, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_BROADCAST_SERVER_SNAPSHOT_STREAM_CALLBACK(UInt64 pServer, UInt32 iSessionNum, String pszFilePathName, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);

        /// <summary>
        /// Profile callbacks are keyed by iProNum rather than a session number. Encoder format here
        /// is a plain UInt32, so it is cast to AudioEncoderFormatEnum by hand if wanted.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_SERVER_PROFILE_AUDIO_SETUP_CALLBACK(UInt64 pServer, UInt32 iProNum, UInt32 nEncoderFormat, UInt32 nChannels, UInt32 nBitsPerSample, UInt32 nSampleFrequency, UInt32 nBitRate, UInt64 pUserData);

        /// <summary>
        /// Video profile parameters arrive as plain UInt32 values, including the frame rate. The
        /// broadcast callbacks use a Double frame rate instead.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_SERVER_PROFILE_VIDEO_SETUP_CALLBACK(UInt64 pServer, UInt32 iProNum, UInt32 nEncoderFormat, UInt32 nWidth, UInt32 nHeight, UInt32 nFrameRate, UInt32 nRecordMode, UInt32 nQuality, UInt32 nBitRate, UInt32 nGOP, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_SERVER_PTZ_GOTO_PRESET_CALLBACK(UInt64 pServer, UInt32 iProNum, UInt32 iPresetNum, Double dPanSpeed, Double dTiltSpeed, Double dZoomSpeed, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_SERVER_PTZ_GOTO_HOME_CALLBACK(UInt64 pServer, UInt32 iProNum, Double dPanSpeed, Double dTiltSpeed, Double dZoomSpeed, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_SERVER_PTZ_GOTO_TOUR_CALLBACK(UInt64 pServer, UInt32 iProNum, UInt32 iTourNum, UInt64 pUserData);

        /// <summary>
        /// Absolute and relative moves share one parameter list: a target or offset, followed by
        /// per-axis speeds. Only the delegate type distinguishes them.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_SERVER_PTZ_MOVE_ABSOLUTE_CALLBACK(UInt64 pServer, UInt32 iProNum, Double dPan, Double dTilt, Double dZoom, Double dPanSpeed, Double dTiltSpeed, Double dZoomSpeed, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_SERVER_PTZ_MOVE_CONTINUOUS_CALLBACK(UInt64 pServer, UInt32 iProNum, Double dPanSpeed, Double dTiltSpeed, Double dZoomSpeed, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_SERVER_PTZ_MOVE_RELATIVE_CALLBACK(UInt64 pServer, UInt32 iProNum, Double dPan, Double dTilt, Double dZoom, Double dPanSpeed, Double dTiltSpeed, Double dZoomSpeed, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_SERVER_PTZ_MOVE_STOP_CALLBACK(UInt64 pServer, UInt32 iProNum, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_SERVER_PTZ_SET_HOME_CALLBACK(UInt64 pServer, UInt32 iProNum, UInt64 pUserData);

        /// <summary>
        /// pszPresetTokenName is marshaled as an ANSI string, like the other String parameters in
        /// this class.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_SERVER_PTZ_SET_PRESET_CALLBACK(UInt64 pServer, UInt32 iProNum, UInt32 iPresetNum, String pszPresetTokenName, UInt64 pUserData);

        /// <summary>
        /// Four array addresses share one element count, nPresetArraySize. The signature does not
        /// state their element types, so reading them needs the native layout.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_SERVER_PTZ_SET_TOUR_CALLBACK(UInt64 pServer, UInt32 iProNum, UInt32 iTourNum, String pszTourTokenName, UInt64 pPresetArray, UInt64 pPresetPanSpeedArray, UInt64 pPresetTiltSpeedArray, UInt64 pPresetZoomSpeedArray, UInt32 nPresetArraySize, UInt64 pUserData);

        /// <summary>
        /// Unlike the broadcast-server custom-property callbacks, there is no session number. The
        /// value is again a raw address rather than a marshaled string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_SERVER_GET_CUSTOM_PROPERTY_CALLBACK(UInt64 pServer, String pszProperty, UInt64 pszValue, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_SERVER_SET_CUSTOM_PROPERTY_CALLBACK(UInt64 pServer, String pszProperty, String pszValue, UInt64 pUserData);

        /// <summary>
        /// Seven device description strings are each marshaled from ANSI. The counts and
        /// dwSericeTypes come first as UInt32 values.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_CLIENT_CONNECTED_CALLBACK(UInt64 pClient, UInt32 nTotalVideoSources, UInt32 nTotalAudioSources, UInt32 nTotalVideoEncoders, UInt32 nTotalAudioEncoders, UInt32 nTotalProfiles, UInt32 dwSericeTypes, String pszName, String pszLocation, String pszManufacturer, String pszModel, String pszHardwareVersion, String pszFirmwareVersion, String pszDeviceID, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_COMMUNICATION_EMULATOR_SCAN_DONE_CALLBACK(UInt64 pEmulator, UInt32 nTotalServers, UInt64 pUserData);

        /// <summary>
        /// dDownloadProgress is a Double, and nCurFileSize is a UInt32, so sizes above 4 GiB cannot
        /// be represented in it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_DICOM_DOWNLOAD_STATUS_CALLBACK(UInt64 pStation, UInt32 nTotalFiles, UInt32 iCurFileNum, String pszCurFilePathName, UInt32 nCurFileSize, Double dDownloadProgress, UInt32 nStatus, UInt64 pUserData);

        /// <summary>
        /// The _100 and _192 forms differ only in text encoding. This one marshals pszResultData
        /// from ANSI, while the _192 form marshals from UTF-16.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_DICOM_QUERY_RESULT_CALLBACK_100(UInt64 pStation, String pszResultData, UInt32 nResultDataSize, UInt64 pUserData);

        /// <summary>
        /// MarshalAs LPWStr overrides the ANSI default, so the native side must pass a
        /// null-terminated wide string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_DICOM_QUERY_RESULT_CALLBACK_192(UInt64 pStation, [MarshalAs(UnmanagedType.LPWStr)] String pwszResultData, UInt32 nResultDataSize, UInt64 pUserData);

        /// <summary>
        /// Mirrors the download-status callback field for field, with dUploadProgress in place of
        /// dDownloadProgress.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_DICOM_UPLOAD_STATUS_CALLBACK(UInt64 pStation, UInt32 nTotalFiles, UInt32 iCurFileNum, String pszCurFilePathName, UInt32 nCurFileSize, Double dUploadProgress, UInt32 nStatus, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_DICOM_WORKLIST_QUERY_RESULT_CALLBACK_100(UInt64 pConnect, String pszResultData, UInt32 nResultDataSize, UInt64 pUserData);

        /// <summary>
        /// Wide-string form of the worklist result callback. It has the same shape as the
        /// query-result _192 form but takes a connection handle first.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_DICOM_WORKLIST_QUERY_RESULT_CALLBACK_192(UInt64 pConnect, [MarshalAs(UnmanagedType.LPWStr)] String pwszResultData, UInt32 nResultDataSize, UInt64 pUserData);

        /// <summary>
        /// Reports the new input format for the given video and audio input numbers. One Double
        /// frame rate covers the signal.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_FORMAT_CHANGED_CALLBACK(UInt64 pDevice, UInt32 nVideoInput, UInt32 nAudioInput, UInt32 nVideoWidth, UInt32 nVideoHeight, UInt32 bVideoIsInterleaved, Double dVideoFrameRate, UInt32 nAudioChannels, UInt32 nAudioBitsPerSample, UInt32 nAudioSampleFrequency, UInt64 pUserData);

        /// <summary>
        /// Splits the frame rate into dVideoNativeFrameRate and dVideoGrabFrameRate. Every other
        /// argument matches the non-EX form.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_FORMAT_CHANGED_CALLBACK_EX(UInt64 pDevice, UInt32 nVideoInput, UInt32 nAudioInput, UInt32 nVideoWidth, UInt32 nVideoHeight, UInt32 bVideoIsInterleaved, Double dVideoNativeFrameRate, Double dVideoGrabFrameRate, UInt32 nAudioChannels, UInt32 nAudioBitsPerSample, UInt32 nAudioSampleFrequency, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_NO_SIGNAL_DETECTED_CALLBACK(UInt64 pDevice, UInt32 nVideoInput, UInt32 nAudioInput, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_RECORD_DONE_CALLBACK(UInt64 pDevice, UInt32 iRecNum, String pszFilePathName, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_RECORD_FAIL_CALLBACK(UInt64 pDevice, UInt32 iRecNum, String pszFilePathName, UInt32 nErrorStatus, UInt64 pUserData);

        /// <summary>
        /// Received serial bytes arrive as address and length, tagged with iPortNum as well as the
        /// port handle.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_SERIAL_PORT_RECEIVED_DATA_CALLBACK(UInt64 pPort, UInt32 iPortNum, UInt64 pDataBuffer, UInt32 nDataBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_MEDIA_TIMER_CALLBACK(UInt64 pTimer, Double dSampleTime, Double dDelayTime, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_BROADCAST_SERVER_MEDIA_TIMER_CALLBACK(UInt64 pServer, UInt32 iSessionNum, Double dSampleTime, Double dDelayTime, UInt64 pUserData);

        /// <summary>
        /// Share-record callbacks carry no device or server handle. The record is identified only
        /// by iRecNum, so handlers must map that number back to their own state.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_SHARE_RECORD_MEDIA_TIMER_CALLBACK(UInt32 iRecNum, Double dSampleTime, Double dDelayTime, UInt64 pUserData);

        /// <summary>
        /// Streaming callbacks follow one pattern: a timestamp in dSampleTime, then an address and
        /// byte length for the data.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_RECORD_CALLBACK(UInt64 pDevice, UInt32 iRecNum, Double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_PREVIEW_CALLBACK(UInt64 pDevice, Double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_MEDIA_RECORD_CALLBACK(UInt64 pDevice, UInt32 iRecNum, Double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);

        /// <summary>
        /// The same stream shape as the device record callback, but keyed only by iRecNum.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_SHARE_RECORD_CALLBACK(UInt32 iRecNum, Double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_MEDIA_SHARE_RECORD_CALLBACK(UInt32 iRecNum, Double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_METADATA_BROADCAST_CLIENT_CALLBACK(UInt64 pDevice, UInt32 iSessionNum, Double dSampleTime, UInt64 pMetadataBuffer, UInt32 nMetadataBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_DISPLAY_BROADCAST_SERVER_CALLBACK(UInt64 pServer, UInt32 iSessionNum, Double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_DISPLAY_SHARE_RECORD_CALLBACK(UInt32 iRecNum, Double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_DECODER_BROADCAST_CLIENT_CALLBACK(UInt64 pDevice, UInt32 iSessionNum, Double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_DECODER_FILE_CALLBACK(UInt64 pDevice, Double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);

        /// <summary>
        /// The EX form adds iFrameNum ahead of dSampleTime. Otherwise it matches the plain
        /// file-decoder callback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_DECODER_FILE_CALLBACK_EX(UInt64 pDevice, UInt32 iFrameNum, Double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_DECODER_SHARE_RECORD_CALLBACK(UInt32 iRecNum, Double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_DECODER_BROADCAST_SERVER_CALLBACK(UInt64 pServer, UInt32 iSessionNum, Double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);

        /// <summary>
        /// MX callbacks add iTrackNum, so one session or record can deliver several tracks through
        /// the same handler.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_MX_BROADCAST_SERVER_CALLBACK(UInt64 pServer, UInt32 iSessionNum, UInt32 iTrackNum, Double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_MX_SHARE_RECORD_CALLBACK(UInt32 iRecNum, UInt32 iTrackNum, Double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_DECODER_MX_BROADCAST_SERVER_CALLBACK(UInt64 pServer, UInt32 iSessionNum, UInt32 iTrackNum, Double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_DECODER_MX_SHARE_RECORD_CALLBACK(UInt32 iRecNum, UInt32 iTrackNum, Double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_MEDIA_BROADCAST_CLIENT_CALLBACK(UInt64 pClient, UInt32 iSessionNum, Double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_BROADCAST_CLIENT_CALLBACK(UInt64 pClient, UInt32 iSessionNum, Double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);

        /// <summary>
        /// The only argument besides the handle and user data is dTransferProgress, a Double.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_FILE_TRANSCODER_CALLBACK(UInt64 pFileTranscoder, Double dTransferProgress, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_AUDIO_BROADCAST_SERVER_CALLBACK(UInt64 pServer, UInt32 iSessionNum, Double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_FILE_SNAPSHOT_DONE_CALLBACK(UInt64 pFile, String pszFilePathName, UInt64 pUserData);

        /// <summary>
        /// Combines a marshaled ANSI path with an address and length for the encoded snapshot
        /// bytes.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate ReturnOfCallbackEnum PF_FILE_SNAPSHOT_STREAM_CALLBACK(UInt64 pFile, String pszFilePathName, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);

        /// <summary>
        /// The enum is backed by uint to match the UInt32 values the native calls use. Zero means
        /// no blinds.
        /// </summary>
        public enum AnimationClipBlindsType : uint
        {
            QCAP_ANIMATION_CLIP_BLINDS_TYPE_NONE = 0,
            QCAP_ANIMATION_CLIP_BLINDS_TYPE_VERTICAL = 1,
            QCAP_ANIMATION_CLIP_BLINDS_TYPE_HORIZONTAL = 2
        };

        /// <summary>
        /// BOTH equals VERTICAL OR HORIZONTAL (1 | 2 = 3), so the values work as either a choice or
        /// two bits.
        /// </summary>
        public enum AnimationClipMirrorType : uint
        {
            QCAP_ANIMATION_CLIP_MIRROR_TYPE_NONE = 0,
            QCAP_ANIMATION_CLIP_MIRROR_TYPE_VERTICAL = 1,
            QCAP_ANIMATION_CLIP_MIRROR_TYPE_HORIZONTAL = 2,
            QCAP_ANIMATION_CLIP_MIRROR_TYPE_BOTH = 3
        };

        /// <summary>
        /// AAC and AAC_RAW share the value 1. C# allows this, but ToString on 1 returns just one of
        /// the two names, and which one is not defined, so compare values instead of names.
        /// </summary>
        public enum AudioEncoderFormatEnum : uint
        {
            QCAP_ENCODER_FORMAT_PCM = 0,
            QCAP_ENCODER_FORMAT_AAC = 1,
            QCAP_ENCODER_FORMAT_AAC_RAW = 1,
            QCAP_ENCODER_FORMAT_AAC_ADTS = 2,
            QCAP_ENCODER_FORMAT_MP2 = 4,
            QCAP_ENCODER_FORMAT_MP3 = 5,
            QCAP_ENCODER_FORMAT_OPUS = 6,
            QCAP_ENCODER_FORMAT_AC3 = 7,
            QCAP_ENCODER_FORMAT_G711_ALAW = 10,
            QCAP_ENCODER_FORMAT_G711_ULAW = 11,
            QCAP_ENCODER_FORMAT_G722 = 12,
            QCAP_ENCODER_FORMAT_G723 = 13,
            QCAP_ENCODER_FORMAT_G726 = 14
        };

        /// <summary>
        /// Values are single bits except FULL. FULL is NETWORK | ENCODE | DISPLAY = 1 + 2 + 4 = 7,
        /// which leaves DECODE (8) out. Combinations are built with OR, for example FULL |
        /// VIDEO_ONLY = 23.
        /// </summary>
        public enum BroadCastFlagEnum : uint
        {
            QCAP_BROADCAST_FLAG_FULL = 7,
            QCAP_BROADCAST_FLAG_NETWORK = 1,
            QCAP_BROADCAST_FLAG_ENCODE = 2,
            QCAP_BROADCAST_FLAG_DISPLAY = 4,
            QCAP_BROADCAST_FLAG_DECODE = 8,
            QCAP_BROADCAST_FLAG_VIDEO_ONLY = 16,
            QCAP_BROADCAST_FLAG_AUDIO_ONLY = 32,
            QCAP_BROADCAST_FLAG_VIDEO_USE_IDEAL_TIMESTAMP = 64,
            QCAP_BROADCAST_FLAG_AUDIO_USE_IDEAL_TIMESTAMP = 128,
            QCAP_BROADCAST_FLAG_VIDEO_USE_MEDIA_TIMER = 1024,
            QCAP_BROADCAST_FLAG_AUDIO_USE_MEDIA_TIMER = 2048,
            QCAP_BROADCAST_FLAG_IMMEDIATE = 8192
        };

        public enum BroadCastProtocolEnum : uint
        {
            QCAP_BROADCAST_PROTOCOL_UDP = 0,
            QCAP_BROADCAST_PROTOCOL_TCP = 1,
            QCAP_BROADCAST_PROTOCOL_HTTP = 2
        };

        /// <summary>
        /// Unlike its neighbours, this enum is backed by int, so passing it where a UInt32 is
        /// expected needs an explicit cast.
        /// </summary>
        public enum ColorRangeTypeEnum : int
        {
            QCAP_COLORRANGE_TYPE_FULL = 0,
            QCAP_COLORRANGE_TYPE_LIMIT = 1,
            QCAP_COLORRANGE_TYPE_FULL_BGR32 = 2,
            QCAP_COLORRANGE_TYPE_LIMIT_BGR32 = 3,
            QCAP_COLORRANGE_TYPE_BT0601_LIMIT = 5,
            QCAP_COLORRANGE_TYPE_BT0601_LIMIT_BGR32 = 7,
            QCAP_COLORRANGE_TYPE_BT2020_FULL = 8,
            QCAP_COLORRANGE_TYPE_BT2020_LIMIT = 9,
            QCAP_COLORRANGE_TYPE_BT2020_FULL_BGR32 = 10,
            QCAP_COLORRANGE_TYPE_BT2020_LIMIT_BGR32 = 11
        };

        /// <summary>
        /// Each TYEP name is paired with the TYPE name of the same value, so either spelling yields
        /// the same code. Equality tests and switch labels therefore cannot tell them apart, and a
        /// switch that lists both names for one value does not compile.
        /// </summary>
        public enum ColorSpaceTypeEnum : uint
        {
            QCAP_COLORSPACE_TYPE_RGB24 = 0,
            QCAP_COLORSPACE_TYEP_RGB24 = 0,
            QCAP_COLORSPACE_TYPE_BGR24 = 1,
            QCAP_COLORSPACE_TYEP_BGR24 = 1,
            QCAP_COLORSPACE_TYPE_ARGB32 = 2,
            QCAP_COLORSPACE_TYEP_ARGB32 = 2,
            QCAP_COLORSPACE_TYPE_ABGR32 = 3,
            QCAP_COLORSPACE_TYEP_ABGR32 = 3,
            /// <summary>
            /// Values from here on are large uint constants. They are passed to native code as-is
            /// and must not be reinterpreted through an int-backed type.
            /// </summary>
            QCAP_COLORSPACE_TYPE_Y416 = 909194329,
            QCAP_COLORSPACE_TYEP_Y416 = 909194329,
            QCAP_COLORSPACE_TYPE_P210 = 808530512,
            QCAP_COLORSPACE_TYEP_P210 = 808530512,
            QCAP_COLORSPACE_TYPE_P010 = 808530000,
            QCAP_COLORSPACE_TYEP_P010 = 808530000,
            QCAP_COLORSPACE_TYPE_YV24 = 875714137,
            QCAP_COLORSPACE_TYEP_YV24 = 875714137,
            QCAP_COLORSPACE_TYPE_YUY2 = 844715353,
            QCAP_COLORSPACE_TYEP_YUY2 = 844715353,
            QCAP_COLORSPACE_TYPE_UYVY = 1498831189,
            QCAP_COLORSPACE_TYEP_UYVY = 1498831189,
            QCAP_COLORSPACE_TYPE_YV12 = 842094169,
            QCAP_COLORSPACE_TYEP_YV12 = 842094169,
            QCAP_COLORSPACE_TYPE_I420 = 808596553,
            QCAP_COLORSPACE_TYEP_I420 = 808596553,
            QCAP_COLORSPACE_TYPE_NV12 = 842094158,
            QCAP_COLORSPACE_TYEP_NV12 = 842094158,
            QCAP_COLORSPACE_TYPE_Y800 = 808466521,
            QCAP_COLORSPACE_TYEP_Y800 = 808466521,
            QCAP_COLORSPACE_TYPE_MJPG = 1196444237,
            QCAP_COLORSPACE_TYEP_MJPG = 1196444237,
            QCAP_COLORSPACE_TYPE_H264 = 875967048,
            QCAP_COLORSPACE_TYEP_H264 = 875967048,
            QCAP_COLORSPACE_TYPE_H265 = 892744264,
            QCAP_COLORSPACE_TYEP_H265 = 892744264,
            QCAP_COLORSPACE_TYPE_MPG2 = 843534413,
            QCAP_COLORSPACE_TYEP_MPG2 = 843534413,
            QCAP_COLORSPACE_TYPE_AV01 = 825251393,
            QCAP_COLORSPACE_TYEP_AV01 = 825251393
        };

        /// <summary>
        /// Service types are bits. ALL is 1 + 2 + 4 + 8 + 16 = 31, so MEDIA | PTZ = 17 is also a
        /// valid mask.
        /// </summary>
        public enum CommunicationServerServiceType : uint
        {
            QCAP_COMMUNICATION_SERVER_SERVICE_TYPE_MEDIA = 1,
            QCAP_COMMUNICATION_SERVER_SERVICE_TYPE_EVENT = 2,
            QCAP_COMMUNICATION_SERVER_SERVICE_TYPE_RECORD = 4,
            QCAP_COMMUNICATION_SERVER_SERVICE_TYPE_DEVICE_IO = 8,
            QCAP_COMMUNICATION_SERVER_SERVICE_TYPE_PTZ = 16,
            QCAP_COMMUNICATION_SERVER_SERVICE_TYPE_ALL = 31
        };

        /// <summary>
        /// Several decoder names alias one value. Any code that maps a value back to a name will
        /// report only one of them.
        /// </summary>
        public enum DecoderTypeEnum : uint
        {
            QCAP_DECODER_TYPE_SOFTWARE = 0,
            QCAP_DECODER_TYPE_HARDWARE = 1,
            QCAP_DECODER_TYPE_INTEL_MEDIA_SDK = 2,
            QCAP_DECODER_TYPE_AMD_UVD = 3,
            /// <summary>
            /// AMD_VCE repeats AMD_UVD's value of 3.
            /// </summary>
            QCAP_DECODER_TYPE_AMD_VCE = 3,
            QCAP_DECODER_TYPE_NVIDIA_CUDA = 4,
            QCAP_DECODER_TYPE_NVIDIA_NVDEC = 5,
            /// <summary>
            /// NVIDIA_NVENC repeats NVIDIA_NVDEC's value of 5.
            /// </summary>
            QCAP_DECODER_TYPE_NVIDIA_NVENC = 5
        };

        public enum DeviceEnumerationTypeEnum : uint
        {
            QCAP_ENUM_TYPE_DEVICE_NAME = 0,
            QCAP_ENUM_TYPE_SERIAL_NUMBER = 1
        };

        /// <summary>
        /// Values are ordinal codes, not ratios. QCAP_DOWNSCALE_MODE_1_4 is 3, so arithmetic on
        /// them is meaningless.
        /// </summary>
        public enum DownScaleModeEnum : uint
        {
            QCAP_DOWNSCALE_MODE_OFF = 0,
            QCAP_DOWNSCALE_MODE_2_3 = 1,
            QCAP_DOWNSCALE_MODE_1_2 = 2,
            QCAP_DOWNSCALE_MODE_1_4 = 3
        };

        /// <summary>
        /// Uses the same numbers as DecoderTypeEnum for the matching entries, but it is a separate
        /// type, so converting between them takes a cast through uint.
        /// </summary>
        public enum EncoderTypeEnum : uint
        {
            QCAP_ENCODER_TYPE_SOFTWARE = 0,
            QCAP_ENCODER_TYPE_HARDWARE = 1,
            QCAP_ENCODER_TYPE_INTEL_MEDIA_SDK = 2,
            QCAP_ENCODER_TYPE_AMD_VCE = 3,
            QCAP_ENCODER_TYPE_NVIDIA_CUDA = 4,
            QCAP_ENCODER_TYPE_NVIDIA_NVENC = 5
        };

        /// <summary>
        /// Selects whether file positions are read as time (0) or as frame counts (1).
        /// </summary>
        public enum FileTimeUnitEnum : uint
        {
            QCAP_FILE_TIMEUNIT_TIME = 0,
            QCAP_FILE_TIMEUNIT_FRAME = 1
        };

        /// <summary>
        /// Style values combine as bits. BOLDITALIC equals BOLD | ITALIC = 3, and UNDERLINE and
        /// STRIKEOUT can be ORed on, for example BOLD | UNDERLINE = 5.
        /// </summary>
        public enum FontStyleEnum : uint
        {
            QCAP_FONT_STYLE_REGULAR = 0,
            QCAP_FONT_STYLE_BOLD = 1,
            QCAP_FONT_STYLE_ITALIC = 2,
            QCAP_FONT_STYLE_BOLDITALIC = 3,
            QCAP_FONT_STYLE_UNDERLINE = 4,
            QCAP_FONT_STYLE_STRIKEOUT = 8
        };

        public enum HL7ClinicalOrderType : uint
        {
            QCAP_HL7_CLINICAL_ORDER_TYPE_NEW_ORDER = 0,
            QCAP_HL7_CLINICAL_ORDER_TYPE_CHANGE_ORDER = 1,
            QCAP_HL7_CLINICAL_ORDER_TYPE_CANCEL_ORDER = 2
        };

        public enum HL7PatientAdtType : uint
        {
            QCAP_HL7_PATIENT_ADT_TYPE_ADMIT_VISIT = 0,
            QCAP_HL7_PATIENT_ADT_TYPE_REGISTRATION = 1,
            QCAP_HL7_PATIENT_ADT_TYPE_PRE_ADMISSION = 2,
            QCAP_HL7_PATIENT_ADT_TYPE_INFORMATION_UPDATE = 3
        };

        /// <summary>
        /// The values are zero-based indices, not version numbers. VERSION_26 is 2, not 26.
        /// </summary>
        public enum HL7Version : uint
        {
            QCAP_HL7_VERSION_24 = 0,
            QCAP_HL7_VERSION_25 = 1,
            QCAP_HL7_VERSION_26 = 2,
            QCAP_HL7_VERSION_27 = 3
        };

        /// <summary>
        /// Only the audio source kinds are listed here. The video sources use the separate
        /// InputVideoSourceEnum.
        /// </summary>
        public enum InputAudioSourceEnum : uint
        {
            QCAP_INPUT_TYPE_EMBEDDED_AUDIO = 0,
            QCAP_INPUT_TYPE_LINE_IN = 1,
            QCAP_INPUT_TYPE_SOUNDCARD_MICROPHONE = 2,
            QCAP_INPUT_TYPE_SOUNDCARD_LINE_IN = 3
        };

        /// <summary>
        /// Some physical inputs share a code, and AUTO is 7 while DISPLAY_PORT is 8. Declaration
        /// order does not follow value order.
        /// </summary>
        public enum InputVideoSourceEnum : uint
        {
            QCAP_INPUT_TYPE_COMPOSITE = 0,
            QCAP_INPUT_TYPE_SVIDEO = 1,
            QCAP_INPUT_TYPE_HDMI = 2,
            QCAP_INPUT_TYPE_DVI_D = 3,
            QCAP_INPUT_TYPE_COMPONENTS = 4,
            /// <summary>
            /// YCBCR aliases COMPONENTS at 4.
            /// </summary>
            QCAP_INPUT_TYPE_YCBCR = 4,
            QCAP_INPUT_TYPE_DVI_A = 5,
            /// <summary>
            /// RGB and VGA both alias DVI_A at 5.
            /// </summary>
            QCAP_INPUT_TYPE_RGB = 5,
            QCAP_INPUT_TYPE_VGA = 5,
            QCAP_INPUT_TYPE_SDI = 6,
            QCAP_INPUT_TYPE_DISPLAY_PORT = 8,
            QCAP_INPUT_TYPE_AUTO = 7
        };

        /// <summary>
        /// Modifier keys are bits. Left keys use 1, 2 and 4, and right keys use 16, 32 and 64,
        /// leaving 8 unused. Left Ctrl plus right Shift is 1 | 32 = 33.
        /// </summary>
        public enum KvmKeyboardEnum : uint
        {
            QCAP_KVM_KEYBOARD_LEFT_CTRL = 1,
            QCAP_KVM_KEYBOARD_LEFT_SHIFT = 2,
            QCAP_KVM_KEYBOARD_LEFT_ALT = 4,
            QCAP_KVM_KEYBOARD_RIGHT_CTRL = 16,
            QCAP_KVM_KEYBOARD_RIGHT_SHIFT = 32,
            QCAP_KVM_KEYBOARD_RIGHT_ALT = 64
        };

        /// <summary>
        /// Button values are bits, so left and right pressed together is 1 | 2 = 3, and all three
        /// buttons give 7.
        /// </summary>
        public enum KvmMouseEnum : uint
        {
            QCAP_KVM_MOUSE_LEFT_BUTTON = 1,
            QCAP_KVM_MOUSE_RIGHT_BUTTON = 2,
            QCAP_KVM_MOUSE_MIDDLE_BUTTON = 4
        };
    }
}
