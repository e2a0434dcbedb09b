/*
 * Declares the callback signatures and option enumerations for a 64-bit native interop layer, with
 * no executable code. Every delegate returns ReturnOfCallbackEnum and takes a trailing UInt64
 * pUserData, and handles and buffer addresses arrive as UInt64 rather than IntPtr. Every enum uses
 * uint as its underlying type, so each value crosses the boundary as a 32-bit unsigned integer.
 * None of the enums is marked [Flags], so ToString of a combined value that matches no member
 * prints the number.
 */
using System;

namespace QCAP.NET.X64
{
    public partial class EXPORTS
    {
        #region Delegate Function Definition

        /// <summary>
        /// None of these delegates carries an UnmanagedFunctionPointer attribute, so if one is
        /// marshaled to native code, the runtime's default calling convention and string marshaling
        /// apply. Any delegate instance handed out as a function pointer must stay referenced from
        /// managed code for as long as it may be called; otherwise the garbage collector can
        /// reclaim it and the native call lands on freed memory.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_SHARE_RECORD_DONE_CALLBACK(UInt32 iRecNum, string pszFilePathName, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_SHARE_RECORD_FAIL_CALLBACK(UInt32 iRecNum, string pszFilePathName, UInt32 nErrorStatus, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_SHARE_RECORD_SNAPSHOT_DONE_CALLBACK(UInt32 iRecNum, string pszFilePathName, UInt64 pUserData);
        /// <summary>
        /// The buffer comes as a UInt64 paired with a UInt32 length. To read it in managed code,
        /// convert it first, for example new IntPtr(unchecked((long)pStreamBuffer)), then
        /// Marshal.Copy nStreamBufferLen bytes into an array. A length of zero means there is
        /// nothing to copy.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_SHARE_RECORD_SNAPSHOT_STREAM_CALLBACK(UInt32 iRecNum, string pszFilePathName, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);
        /// <summary>
        /// The device handle and pUserData are plain UInt64 values. Keep them unchanged, because no
        /// conversion to IntPtr is needed to pass them back on.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_SIGNAL_REMOVED_CALLBACK(UInt64 pDevice, UInt32 nVideoInput, UInt32 nAudioInput, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_SIP_INCOMING_CALL_CALLBACK(UInt64 pChatter, UInt32 nAudioEncoderFormat, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_SIP_PEER_CONNECTED_CALLBACK(UInt64 pChatter, string pszPeerID, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_SIP_PEER_DISCONNECTED_CALLBACK(UInt64 pChatter, string pszPeerID, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_SNAPSHOT_DONE_CALLBACK(UInt64 pDevice, string pszFilePathName, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_SNAPSHOT_STREAM_CALLBACK(UInt64 pDevice, string pszFilePathName, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);
        /// <summary>
        /// dSampleTime is a double, and the key-frame marker is a UInt32 rather than a bool. Test
        /// it against zero, since any nonzero value is true in C terms.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_VIDEO_BROADCAST_CLIENT_CALLBACK(UInt64 pClient, UInt32 iSessionNum, double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt32 bIsKeyFrame, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_BROADCAST_SERVER_CALLBACK(UInt64 pServer, UInt32 iSessionNum, double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt32 bIsKeyFrame, UInt64 pUserData);
        /// <summary>
        /// The media timer callbacks carry no buffer, only two doubles: the sample time and a delay
        /// time. The share-record variant on the line with
        /// PF_VIDEO_SHARE_RECORD_MEDIA_TIMER_CALLBACK has the same shape, keyed by iRecNum instead
        /// of a server handle and session.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_VIDEO_BROADCAST_SERVER_MEDIA_TIMER_CALLBACK(UInt64 pServer, UInt32 iSessionNum, double dSampleTime, double dDelayTime, UInt64 pUserData);
        /// <summary>
        /// The 3D decoder callbacks add iChNum to the mono shapes. For broadcast clients it sits
        /// after iSessionNum, so code written for the mono client delegate cannot simply be
        /// retargeted; the argument order differs.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_VIDEO_DECODER_3D_BROADCAST_CLIENT_CALLBACK(UInt64 pDevice, UInt32 iSessionNum, UInt32 iChNum, double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_DECODER_3D_FILE_CALLBACK(UInt64 pDevice, UInt32 iChNum, double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);
        /// <summary>
        /// The _EX form matches PF_VIDEO_DECODER_3D_FILE_CALLBACK but inserts iFrameNum after
        /// iChNum. A handler written for one cannot be bound to the other, because the parameter
        /// lists differ.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_VIDEO_DECODER_3D_FILE_CALLBACK_EX(UInt64 pDevice, UInt32 iChNum, UInt32 iFrameNum, double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_DECODER_BROADCAST_CLIENT_CALLBACK(UInt64 pDevice, UInt32 iSessionNum, double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_DECODER_BROADCAST_SERVER_CALLBACK(UInt64 pServer, UInt32 iSessionNum, double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_DECODER_FILE_CALLBACK(UInt64 pDevice, double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);
        /// <summary>
        /// The _EX form inserts iFrameNum between pDevice and dSampleTime, compared with
        /// PF_VIDEO_DECODER_FILE_CALLBACK. Everything else matches.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_VIDEO_DECODER_FILE_CALLBACK_EX(UInt64 pDevice, UInt32 iFrameNum, double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);
        /// <summary>
        /// The MX variants add iTrackNum right after iRecNum, compared with their non-MX
        /// counterparts on PF_VIDEO_DECODER_SHARE_RECORD_CALLBACK and
        /// PF_VIDEO_SHARE_RECORD_CALLBACK.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_VIDEO_DECODER_MX_SHARE_RECORD_CALLBACK(UInt32 iRecNum, UInt32 iTrackNum, double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_DECODER_SHARE_RECORD_CALLBACK(UInt32 iRecNum, double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_DISPLAY_BROADCAST_SERVER_CALLBACK(UInt64 pServer, UInt32 iSessionNum, double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_DISPLAY_SHARE_RECORD_CALLBACK(UInt32 iRecNum, double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_HARDWARE_ENCODER_CALLBACK(UInt64 pDevice, UInt32 iRecNum, double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt32 bIsKeyFrame, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_METADATA_BROADCAST_CLIENT_CALLBACK(UInt64 pDevice, UInt32 iSessionNum, double dSampleTime, UInt64 pMetadataBuffer, UInt32 nMetadataBufferLen, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_MX_SHARE_RECORD_CALLBACK(UInt32 iRecNum, UInt32 iTrackNum, double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt32 bIsKeyFrame, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_PREVIEW_CALLBACK(UInt64 pDevice, double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_RECORD_CALLBACK(UInt64 pDevice, UInt32 iRecNum, double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt32 bIsKeyFrame, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_SHARE_RECORD_CALLBACK(UInt32 iRecNum, double dSampleTime, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt32 bIsKeyFrame, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_SHARE_RECORD_MEDIA_TIMER_CALLBACK(UInt32 iRecNum, double dSampleTime, double dDelayTime, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIDEO_VERTICAL_ANCILLARY_DATA_CALLBACK(UInt64 pDevice, double dSampleTime, UInt64 pFrameBuffer, UInt32 nFrameBufferLen, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIRTUAL_CAMERA_SNAPSHOT_DONE_CALLBACK(UInt64 pCamera, string pszFilePathName, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_VIRTUAL_CAMERA_SNAPSHOT_STREAM_CALLBACK(UInt64 pCamera, string pszFilePathName, UInt64 pStreamBuffer, UInt32 nStreamBufferLen, UInt64 pUserData);
        /// <summary>
        /// The get and set custom-property delegates have identical parameter lists. One method can
        /// convert to either type, but an instance of one delegate type cannot be assigned to a
        /// variable of the other.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_WEBRTC_CHATROOM_GET_CUSTOM_PROPERTY_CALLBACK(UInt64 pChatRoom, UInt32 nPeerID, string pszProperty, string pszValue, UInt64 pUserData);
        /// <summary>
        /// The login and logout delegates and their _EX forms differ only in the name of the first
        /// UInt64 handle parameter, pChatter versus pChatRoom. The types and order are the same.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_WEBRTC_CHATROOM_LOGIN_CALLBACK(UInt64 pChatter, UInt32 nPeerID, string pszPeerUserName, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_WEBRTC_CHATROOM_LOGIN_CALLBACK_EX(UInt64 pChatRoom, UInt32 nPeerID, string pszPeerUserName, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_WEBRTC_CHATROOM_LOGOUT_CALLBACK(UInt64 pChatter, UInt32 nPeerID, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_WEBRTC_CHATROOM_LOGOUT_CALLBACK_EX(UInt64 pChatRoom, UInt32 nPeerID, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_WEBRTC_CHATROOM_SET_CUSTOM_PROPERTY_CALLBACK(UInt64 pChatRoom, UInt32 nPeerID, string pszProperty, string pszValue, UInt64 pUserData);
        /// <summary>
        /// The expected bit rate and frame rate are UInt32 values, so each can be no larger than
        /// uint.MaxValue.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_WEBRTC_NETWORK_QOS_STATUS_CALLBACK(UInt64 pChatter, UInt32 iSessionNum, UInt32 nExpectedBitRate, UInt32 nExpectedFrameRate, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_WEBRTC_PEER_CONNECTED_CALLBACK(UInt64 pChatter, UInt32 nPeerID, UInt32 nConnectionStatus, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_WEBRTC_PEER_DISCONNECTED_CALLBACK(UInt64 pChatter, UInt32 nPeerID, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_WEBRTC_PRIVATE_SDP_PROPERTY_CALLBACK(UInt64 pChatter, UInt32 nPeerID, string pszType, string pszSDP, UInt64 pUserData);
        /// <summary>
        /// The data arrives as a marshaled string together with a separate UInt32 size. The managed
        /// string's Length need not equal nDataSize, so use the delegate's own argument where the
        /// size matters.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_WEBRTC_RECEIVED_DATA_DONE_CALLBACK(UInt64 pChatter, UInt32 nPeerID, string pszData, UInt32 nDataSize, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_WEBRTC_RECEIVED_FILE_DONE_CALLBACK(UInt64 pChatter, UInt32 nPeerID, string pszFileNamePath, UInt64 pUserData);
        /// <summary>
        /// Both sizes are UInt32. To compute a percentage, widen before multiplying: nRecvSize *
        /// 100 overflows uint once nRecvSize passes 42,949,672, whereas (ulong)nRecvSize * 100 /
        /// nTotalSize does not. Guard against nTotalSize == 0 before dividing.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_WEBRTC_RECEIVED_FILE_STATUS_CALLBACK(UInt64 pChatter, UInt32 nPeerID, UInt32 nRecvSize, UInt32 nTotalSize, UInt64 pUserData);
        /// <summary>
        /// The send-data and send-file done delegates share one shape, with nSendStatus as a raw
        /// UInt32 status.
        /// </summary>
        public delegate ReturnOfCallbackEnum PF_WEBRTC_SEND_DATA_DONE_CALLBACK(UInt64 pChatter, UInt32 nPeerID, UInt32 nSendStatus, UInt64 pUserData);
        public delegate ReturnOfCallbackEnum PF_WEBRTC_SEND_FILE_DONE_CALLBACK(UInt64 pChatter, UInt32 nPeerID, UInt32 nSendStatus, UInt64 pUserData);

        #endregion

        #region Structure And Enumeration Definition

        /// <summary>
        /// Enumeration of Result
        /// </summary>
        public enum ResultOfFunction : uint
        {
            /// <summary>
            /// default(ResultOfFunction) and a zeroed uint both equal QCAP_RS_SUCCESSFUL, so a
            /// result that was never assigned reads as success.
            /// </summary>
            QCAP_RS_SUCCESSFUL                              = (0x00000000),
            QCAP_RS_ERROR_GENERAL                           = (0x00000001),
            QCAP_RS_ERROR_OUT_OF_MEMORY                     = (0x00000002),
            QCAP_RS_ERROR_OUT_OF_RESOURCE                   = (0x00000003),
            QCAP_RS_ERROR_INVALID_DEVICE                    = (0x00000004),
            QCAP_RS_ERROR_INVALID_PARAMETER                 = (0x00000005),
            QCAP_RS_ERROR_NON_SUPPORT                       = (0x00000006),
            QCAP_RS_ERROR_TIMEOUT                           = (0x00000007),
            QCAP_RS_ERROR_INVALID_ANIMATION_SCRIPT          = (0x00000008),
            QCAP_RS_ERROR_NO_SIGNAL_DETECTED                = (0x00000009),
            QCAP_RS_ERROR_NEED_MORE_DATA                    = (0x0000000A),
            QCAP_RS_ERROR_CONNECT_FAIL                      = (0x0000000B),
            QCAP_RS_ERROR_FILE_ACCESS_FAIL                  = (0x0000000C),
            QCAP_RS_ERROR_NETWORK_ACCESS_FAIL               = (0x0000000D),
            QCAP_RS_ERROR_FILE_IS_BOX_MOVED                 = (0x0000000E),
            QCAP_RS_ERROR_FRAME_IS_COPIED                   = (0x0000000F),
            QCAP_RS_ERROR_VIDEO_ENCODER_ACCESS_FAIL         = (0x00000010),
            QCAP_RS_ERROR_AUDIO_ENCODER_ACCESS_FAIL         = (0x00000011),
            
            /// <summary>
            /// These four codes set the top bit. The enum must be uint-based because 0x80000000
            /// exceeds int.MaxValue. Testing ((uint)r &amp; 0x80000000) != 0 separates this
            /// network-connect group from the codes 0x01 to 0x11 above.
            /// </summary>
            QCAP_RS_ERROR_NETWORK_CONNECT_UNKNOWN_FAIL      = (0x80000000),
            QCAP_RS_ERROR_NETWORK_CONNECT_URL_FAIL          = (0x80000001),
            QCAP_RS_ERROR_NETWORK_CONNECT_PASSWORD_FAIL     = (0x80000002),
            QCAP_RS_ERROR_NETWORK_CONNECT_SESSION_NAME_FAIL = (0x80000003),
        };

        /// <summary>
        /// Enumeration of StandardType
        /// </summary>
        public enum VideoStandardTypeEnum : uint
        {
            /// <summary>
            /// Each standard is a distinct single bit, listed out of numeric order (PAL_M 0x200
            /// comes before PAL_B 0x10), and AUTO takes the top bit. No member has the value 0, so
            /// default(VideoStandardTypeEnum) names no member.
            /// </summary>
            QCAP_STANDARD_TYPE_NTSC_M        = (0x00000001),
            QCAP_STANDARD_TYPE_NTSC_M_J      = (0x00000002),
            QCAP_STANDARD_TYPE_NTSC_433      = (0x00000004),
            QCAP_STANDARD_TYPE_PAL_M         = (0x00000200),
            QCAP_STANDARD_TYPE_PAL_60        = (0x00000800),
            QCAP_STANDARD_TYPE_PAL_B         = (0x00000010),
            QCAP_STANDARD_TYPE_PAL_D         = (0x00000020),
            QCAP_STANDARD_TYPE_PAL_G         = (0x00000040),
            QCAP_STANDARD_TYPE_PAL_H         = (0x00000080),
            QCAP_STANDARD_TYPE_PAL_I         = (0x00000100),
            QCAP_STANDARD_TYPE_PAL_N         = (0x00000400),
            QCAP_STANDARD_TYPE_PAL_N_COMBO   = (0x00100000),
            QCAP_STANDARD_TYPE_AUTO          = (0x80000000),
        };

        /// <summary>
        /// Enumeration of RecordMode
        /// </summary>
        public enum RecordModeEnum : uint
        {
            /// <summary>
            /// The modes are consecutive indexes from 0 to 4, not bits. The default value 0 is
            /// QCAP_RECORD_MODE_VBR.
            /// </summary>
            QCAP_RECORD_MODE_VBR      = (0x00000000),
            QCAP_RECORD_MODE_CBR      = (0x00000001),
            QCAP_RECORD_MODE_ABR      = (0x00000002),
            QCAP_RECORD_MODE_CQP      = (0x00000003),
            QCAP_RECORD_MODE_LOSSLESS = (0x00000004),
        };

        /// <summary>
        /// Enumeration of RecordComplexityEnum
        /// </summary>
        public enum RecordComplexityEnum : uint
        {
            /// <summary>
            /// The complexities run consecutively from 0 to 6, and
            /// QCAP_RECORD_COMPLEXITY_OBS_DEFAULT continues the sequence at 7.
            /// </summary>
            QCAP_RECORD_COMPLEXITY_0                 = (0x00000000),
            QCAP_RECORD_COMPLEXITY_1                 = (0x00000001),
            QCAP_RECORD_COMPLEXITY_2                 = (0x00000002),
            QCAP_RECORD_COMPLEXITY_3                 = (0x00000003),
            QCAP_RECORD_COMPLEXITY_4                 = (0x00000004),
            QCAP_RECORD_COMPLEXITY_5                 = (0x00000005),
            QCAP_RECORD_COMPLEXITY_6                 = (0x00000006),
            QCAP_RECORD_COMPLEXITY_OBS_DEFAULT       = (0x00000007),
        };

        /// <summary>
        /// Enumeration of RecordProfileEnum
        /// </summary>
        public enum RecordProfileEnum : uint
        {
            /// <summary>
            /// The profiles are consecutive indexes from 0 to 4, and default(RecordProfileEnum) is
            /// QCAP_RECORD_PROFILE_BASELINE.
            /// </summary>
            QCAP_RECORD_PROFILE_BASELINE             = (0x00000000),
            QCAP_RECORD_PROFILE_MAIN                 = (0x00000001),
            QCAP_RECORD_PROFILE_HIGH                 = (0x00000002),
            QCAP_RECORD_PROFILE_CONSTRAINED_BASELINE = (0x00000003),
            QCAP_RECORD_PROFILE_CONSTRAINED_HIGH     = (0x00000004),
        };

        /// <summary>
        /// Enumeration of RecordLevelEnum
        /// </summary>
        public enum RecordLevelEnum : uint
        {
            /// <summary>
            /// Each value equals, in decimal, the digits of its name read as tens. For example,
            /// LEVEL_31 is 0x1F = 31, LEVEL_4 is 0x28 = 40 and LEVEL_52 is 0x34 = 52. LEVEL_1B is
            /// 9, just below LEVEL_1 at 10.
            /// </summary>
            QCAP_RECORD_LEVEL_1  = (0x0000000A),
            QCAP_RECORD_LEVEL_1B = (0x00000009),
            QCAP_RECORD_LEVEL_11 = (0x0000000B),
            QCAP_RECORD_LEVEL_12 = (0x0000000C),
            QCAP_RECORD_LEVEL_13 = (0x0000000D),
            QCAP_RECORD_LEVEL_2  = (0x00000014),
            QCAP_RECORD_LEVEL_21 = (0x00000015),
            QCAP_RECORD_LEVEL_22 = (0x00000016),
            QCAP_RECORD_LEVEL_3  = (0x0000001E),
            QCAP_RECORD_LEVEL_31 = (0x0000001F),
            QCAP_RECORD_LEVEL_32 = (0x00000020),
            QCAP_RECORD_LEVEL_4  = (0x00000028),
            QCAP_RECORD_LEVEL_41 = (0x00000029),
            QCAP_RECORD_LEVEL_42 = (0x0000002A),
            QCAP_RECORD_LEVEL_50 = (0x00000032),
            QCAP_RECORD_LEVEL_51 = (0x00000033),
            QCAP_RECORD_LEVEL_52 = (0x00000034),
            QCAP_RECORD_LEVEL_60 = (0x0000003C),
            QCAP_RECORD_LEVEL_61 = (0x0000003D),
            QCAP_RECORD_LEVEL_62 = (0x0000003E),
        };

        /// <summary>
        /// Enumeration of RecordFlagEnum
        /// </summary>
        public enum RecordFlagEnum : uint
        {
            /// <summary>
            /// QCAP_RECORD_FLAG_FULL is 0x7 = FILE 0x1 | ENCODE 0x2 | DISPLAY 0x4, and it does not
            /// include DECODE 0x8. So (FILE | ENCODE | DISPLAY).ToString() prints
            /// QCAP_RECORD_FLAG_FULL.
            /// </summary>
            QCAP_RECORD_FLAG_FULL                     = (0x00000007),
            QCAP_RECORD_FLAG_FILE                     = (0x00000001),
            QCAP_RECORD_FLAG_ENCODE                   = (0x00000002),
            QCAP_RECORD_FLAG_DISPLAY                  = (0x00000004),
            QCAP_RECORD_FLAG_DECODE                   = (0x00000008),
            /// <summary>
            /// VIDEO_ONLY 0x10 and AUDIO_ONLY 0x20 are separate bits. Nothing in the type prevents
            /// both from being set, which gives 0x30.
            /// </summary>
            QCAP_RECORD_FLAG_VIDEO_ONLY               = (0x00000010),
            QCAP_RECORD_FLAG_AUDIO_ONLY               = (0x00000020),
            QCAP_RECORD_FLAG_VIDEO_USE_IDEAL_TIMESTAMP= (0x00000040),
            QCAP_RECORD_FLAG_AUDIO_USE_IDEAL_TIMESTAMP= (0x00000080),
            QCAP_RECORD_FLAG_INGNORE_FORMAT_CHANGED   = (0x00000100),
            QCAP_RECORD_FLAG_SYNCHRONIZED_RECORD      = (0x00000200),
            QCAP_RECORD_FLAG_VIDEO_USE_MEDIA_TIMER    = (0x00000400),
            QCAP_RECORD_FLAG_AUDIO_USE_MEDIA_TIMER    = (0x00000800),
            /// <summary>
            /// The flags from 0x1 through 0x800 are consecutive bits, then IMMEDIATE jumps to
            /// 0x2000. No member uses 0x1000.
            /// </summary>
            QCAP_RECORD_FLAG_IMMEDIATE                = (0x00002000),
        };

        /// <summary>
        /// Enumeration of RecordEntropyEnum
        /// </summary>
        public enum RecordEntropyEnum : uint
        {
            /// <summary>
            /// CAVLC is 0, so it is the value of a default or zeroed RecordEntropyEnum.
            /// </summary>
            QCAP_RECORD_ENTROPY_CAVLC = (0x00000000),
            QCAP_RECORD_ENTROPY_CABAC = (0x00000001),
        }

        /// <summary>
        /// Enumeration of ReturnOfCallback
        /// </summary>
        public enum ReturnOfCallbackEnum : uint
        {
            /// <summary>
            /// OK is 0, so default(ReturnOfCallbackEnum) is the OK result. FAIL uses bit 0x1, and
            /// the other members use separate low bits.
            /// </summary>
            QCAP_RT_OK                                = (0x00000000),
            QCAP_RT_FAIL                              = (0x00000001),
            /// <summary>
            /// Each SKIP_RECORD value has low bit 0x2 plus one distinct bit from 0x00010000 to
            /// 0x00080000. OR-ing two values, for example NUM_00 | NUM_01 = 0x00030002, keeps both
            /// record bits and the shared 0x2.
            /// </summary>
            QCAP_RT_SKIP_RECORD_NUM_00                = (0x00010002),
            QCAP_RT_SKIP_RECORD_NUM_01                = (0x00020002),
            QCAP_RT_SKIP_RECORD_NUM_02                = (0x00040002),
            QCAP_RT_SKIP_RECORD_NUM_03                = (0x00080002),
            /// <summary>
            /// SKIP_DISPLAY 0x4 and SKIP_CLONE_DISPLAY 0x8 occupy their own bits, apart from the
            /// SKIP_RECORD and RESET_RECORD patterns.
            /// </summary>
            QCAP_RT_SKIP_DISPLAY                      = (0x00000004),
            QCAP_RT_SKIP_CLONE_DISPLAY                = (0x00000008),
            /// <summary>
            /// Each RESET_RECORD value has low bits 0x10 plus one distinct bit from 0x01000000 to
            /// 0x08000000. These bits do not overlap the SKIP_RECORD bits, so a skip value and a
            /// reset value OR-ed together, such as 0x01010012, keep every bit.
            /// </summary>
            QCAP_RT_RESET_RECORD_NUM_00               = (0x01000010),
            QCAP_RT_RESET_RECORD_NUM_01               = (0x02000010),
            QCAP_RT_RESET_RECORD_NUM_02               = (0x04000010),
            QCAP_RT_RESET_RECORD_NUM_03               = (0x08000010),
        }

        /// <summary>
        /// Enumeration of VideoProcAmpProperty
        /// </summary>
        public enum VideoProcAmpPropertyEnum : uint
        {
            /// <summary>
            /// The property ids are consecutive indexes from 0 to 9. Zero means brightness here but
            /// pan in VideoCameraControlPropertyEnum, so a value cast through plain uint is not
            /// checked against the intended enum.
            /// </summary>
            QCAP_VIDEO_PROCAMP_PROP_BRIGHTNESS    = (0x00000000),
            QCAP_VIDEO_PROCAMP_PROP_CONTRAST      = (0x00000001),
            QCAP_VIDEO_PROCAMP_PROP_HUE           = (0x00000002),
            QCAP_VIDEO_PROCAMP_PROP_SATURATION    = (0x00000003),
            QCAP_VIDEO_PROCAMP_PROP_SHARPNESS     = (0x00000004),
            QCAP_VIDEO_PROCAMP_PROP_GAMMA         = (0x00000005),
            QCAP_VIDEO_PROCAMP_PROP_COLOR_ENABLE  = (0x00000006),
            QCAP_VIDEO_PROCAMP_PROP_WHITE_BALANCE = (0x00000007),
            QCAP_VIDEO_PROCAMP_PROP_BACKLIGHTCOMP = (0x00000008),
            QCAP_VIDEO_PROCAMP_PROP_GAIN          = (0x00000009),
        }

        /// <summary>
        /// Enumeration of VideoCameraControlProperty
        /// </summary>
        public enum VideoCameraControlPropertyEnum : uint
        {
            /// <summary>
            /// The camera-control ids are consecutive indexes from 0 to 6.
            /// </summary>
            QCAP_CAMERA_CONTROL_PROP_PAN          = (0x00000000),
            QCAP_CAMERA_CONTROL_PROP_TILT         = (0x00000001),
            QCAP_CAMERA_CONTROL_PROP_ROLL         = (0x00000002),
            QCAP_CAMERA_CONTROL_PROP_ZOOM         = (0x00000003),
            QCAP_CAMERA_CONTROL_PROP_EXPOSURE     = (0x00000004),
            QCAP_CAMERA_CONTROL_PROP_IRIS         = (0x00000005),
            QCAP_CAMERA_CONTROL_PROP_FOCUS        = (0x00000006),
        }

        /// <summary>
        /// Enumeration of SoftwareDeinterlaceType
        /// </summary>
        public enum SoftwareDeinterlaceTypeEnum : uint
        {
            /// <summary>
            /// ADVANCED_3D_ADAPTIVE and BEST_QUALITY share the value 4. Either name yields the same
            /// value, and ToString on 4 may return either name, so compare numerically rather than
            /// by name.
            /// </summary>
            QCAP_SOFTWARE_DEINTERLACE_TYPE_BLENDING         = (0x00000000),
            QCAP_SOFTWARE_DEINTERLACE_TYPE_MOTION_ADAPTIVE  = (0x00000001),
            QCAP_SOFTWARE_DEINTERLACE_TYPE_FILTER_TRIANGLE  = (0x00000002),
            QCAP_SOFTWARE_DEINTERLACE_TYPE_BOB              = (0x00000003),
            QCAP_SOFTWARE_DEINTERLACE_TYPE_ADVANCED_3D_ADAPTIVE = (0x00000004),
            QCAP_SOFTWARE_DEINTERLACE_TYPE_BEST_QUALITY     = (0x00000004),
            /// <summary>
            /// MEDICAL_RGB_REPACK is 0x10, which breaks the sequence of indexes 0 to 4.
            /// </summary>
            QCAP_SOFTWARE_DEINTERLACE_TYPE_MEDICAL_RGB_REPACK = (0x00000010),
        }

        /// <summary>
        /// Enumeration of ScaleStyle
        /// </summary>
        public enum ScaleStyleEnum : uint
        {
            /// <summary>
            /// The scale styles are consecutive indexes from 0 to 2, and the default 0 is STRETCH.
            /// </summary>
            QCAP_SCALE_STYLE_STRETCH                = (0x00000000),
            QCAP_SCALE_STYLE_FIT                    = (0x00000001),
            QCAP_SCALE_STYLE_FILL                   = (0x00000002),
        }

        /// <summary>
        /// Enumeration of SequenceStyle
        /// </summary>
        public enum SequenceStyleEnum : uint
        {
            /// <summary>
            /// The sequence styles are consecutive indexes from 0 to 2, and the default 0 is
            /// FOREMOST.
            /// </summary>
            QCAP_SEQUENCE_STYLE_FOREMOST = (0x00000000),
            QCAP_SEQUENCE_STYLE_BEFORE_ENCODE= (0x00000001),
            QCAP_SEQUENCE_STYLE_AFTERMOST = (0x00000002),
        }

        public enum StereoDisplayModeEnum : uint
        {
            QCAP_3D_STEREO_DISPLAY_MODE_SIDE_BY_SIDE = (0x00000000),
            QCAP_3D_STEREO_DISPLAY_MODE_TOP_BOTTOM   = (0x00000001),
            QCAP_3D_STEREO_DISPLAY_MODE_LINE_BY_LINE = (0x00000002),
            QCAP_3D_STEREO_DISPLAY_MODE_LEFT_ONLY    = (0x00000003),
            QCAP_3D_STEREO_DISPLAY_MODE_RIGHT_ONLY   = (0x00000004),
        }

        /// <summary>
        /// There are only three buffer layouts, from 0 to 2. Casting a display mode of 3 or 4 to
        /// this enum yields an undefined value.
        /// </summary>
        public enum StereoBufferTypeEnum : uint
        {
            QCAP_3D_STEREO_BUFFER_SIDE_BY_SIDE  = (0x00000000),
            QCAP_3D_STEREO_BUFFER_TOP_BOTTOM    = (0x00000001),
            QCAP_3D_STEREO_BUFFER_LINE_BY_LINE  = (0x00000002),
        }

        /// <summary>
        /// H264 is 0, so it is the default value even though MPEG2 is listed first. RAW and
        /// RAW_NATIVE are both 4; ToString on 4 may return either name, so compare numerically.
        /// </summary>
        public enum VideoEncoderFormatEnum: uint
        {
            QCAP_ENCODER_FORMAT_MPEG2       = (0x00000001),
            QCAP_ENCODER_FORMAT_H264        = (0x00000000),
            QCAP_ENCODER_FORMAT_H264_3D     = (0x00000002),
            QCAP_ENCODER_FORMAT_H264_VC     = (0x00000003),
            QCAP_ENCODER_FORMAT_RAW         = (0x00000004),
            QCAP_ENCODER_FORMAT_RAW_NATIVE  = (0x00000004),
            QCAP_ENCODER_FORMAT_H265        = (0x00000005),
            QCAP_ENCODER_FORMAT_AV1         = (0x00000006),
            /// <summary>
            /// The RAW pixel formats sit from 0x14 upward, apart from the compressed formats 0 to
            /// 6. They are not strictly in order: Y800 0x18 is listed after NV12 0x19, and the
            /// values jump over 0x1B–0x1D and 0x21–0x28.
            /// </summary>
            QCAP_ENCODER_FORMAT_RAW_YUY2    = (0x00000014),
            QCAP_ENCODER_FORMAT_RAW_UYVY    = (0x00000015),
            QCAP_ENCODER_FORMAT_RAW_YV12    = (0x00000016),
            QCAP_ENCODER_FORMAT_RAW_I420    = (0x00000017),
            QCAP_ENCODER_FORMAT_RAW_NV12    = (0x00000019),
            QCAP_ENCODER_FORMAT_RAW_Y800    = (0x00000018),
            QCAP_ENCODER_FORMAT_RAW_YV24    = (0x0000001A),
            QCAP_ENCODER_FORMAT_RAW_Y416    = (0x0000001E),
            QCAP_ENCODER_FORMAT_RAW_P210    = (0x0000001F),
            QCAP_ENCODER_FORMAT_RAW_P010    = (0x00000020),
            QCAP_ENCODER_FORMAT_RAW_BGR24   = (0x00000029),
            QCAP_ENCODER_FORMAT_RAW_BGR32   = (0x0000002A),
        }

        /// <summary>
        /// Enumeration of SerialPortFlowControl
        /// </summary>
        public enum SerialPortFlowControlEnum : uint
        {
            /// <summary>
            /// The flow-control modes are consecutive indexes, not bits. OR-ing two of them
            /// collides with another member; for example, CTS_RTS 1 | CTS_DTR 2 = 3 = DSR_RTS. Pass
            /// exactly one value.
            /// </summary>
            QCAP_SERIAL_PORT_FLOW_CONTROL_NONE     = (0x00000000),
            QCAP_SERIAL_PORT_FLOW_CONTROL_CTS_RTS  = (0x00000001),
            QCAP_SERIAL_PORT_FLOW_CONTROL_CTS_DTR  = (0x00000002),
            QCAP_SERIAL_PORT_FLOW_CONTROL_DSR_RTS  = (0x00000003),
            QCAP_SERIAL_PORT_FLOW_CONTROL_DSR_DTR  = (0x00000004),
            QCAP_SERIAL_PORT_FLOW_CONTROL_XON_XOFF = (0x00000005),
        }

        /// <summary>
        /// Enumeration of SerialPortParity
        /// </summary>
        public enum SerialPortParityEnum : uint
        {
            /// <summary>
            /// The parity modes are consecutive indexes from 0 to 4, and the default 0 is NONE.
            /// </summary>
            QCAP_SERIAL_PORT_PARITY_CHECK_NONE  = (0x00000000),
            QCAP_SERIAL_PORT_PARITY_CHECK_ODD   = (0x00000001),
            QCAP_SERIAL_PORT_PARITY_CHECK_EVEN  = (0x00000002),
            QCAP_SERIAL_PORT_PARITY_CHECK_MARK  = (0x00000003),
            QCAP_SERIAL_PORT_PARITY_CHECK_SPACE = (0x00000004),
        }

        /// <summary>
        /// Enumeration of SerialPortStopBits
        /// </summary>
        public enum SerialPortStopBitsEnum : uint
        {
            /// <summary>
            /// The member values 0, 1 and 2 are indexes, not stop-bit counts; ONE_POINT_FIVE is 1
            /// and TWO is 2.
            /// </summary>
            QCAP_SERIAL_PORT_STOP_BITS_ONE             = (0x00000000),
            QCAP_SERIAL_PORT_STOP_BITS_ONE_POINT_FIVE  = (0x00000001),
            QCAP_SERIAL_PORT_STOP_BITS_TWO             = (0x00000002),
        }

        /// <summary>
        /// Enumeration of SerialPortSignalType
        /// </summary>
        public enum SerialPortSignalTypeEnum : uint
        {
            /// <summary>
            /// The signal types are consecutive indexes from 0 to 7, so each call names a single
            /// action; for example, CLEAR_DTR is 0 and SET_DTR is 2.
            /// </summary>
            QCAP_SERIAL_PORT_SIGNAL_TYPE_CLEAR_DTR     = (0x00000000),
            QCAP_SERIAL_PORT_SIGNAL_TYPE_CLEAR_RTS     = (0x00000001),
            QCAP_SERIAL_PORT_SIGNAL_TYPE_SET_DTR       = (0x00000002),
            QCAP_SERIAL_PORT_SIGNAL_TYPE_SET_RTS       = (0x00000003),
            QCAP_SERIAL_PORT_SIGNAL_TYPE_SET_XOFF      = (0x00000004),
            QCAP_SERIAL_PORT_SIGNAL_TYPE_SET_XON       = (0x00000005),
            QCAP_SERIAL_PORT_SIGNAL_TYPE_SET_BREAK     = (0x00000006),
            QCAP_SERIAL_PORT_SIGNAL_TYPE_CLEAR_BREAK   = (0x00000007),
        }

        /// <summary>
        /// Enumeration of PtzCmd
        /// </summary>
        public enum PtzCmd : uint
        {
            /// <summary>
            /// There are seventeen commands, numbered 0 through 0x10 with no gaps.
            /// </summary>
            QCAP_PTZ_CMD_ZOOM                       = (0x00000000),         // p0 = zoom value
            QCAP_PTZ_CMD_ZOOM_SPEED                 = (0x00000001),         // p0 = zoom speed
            QCAP_PTZ_CMD_PAN_TILT                   = (0x00000002),         // p0 = x value, p1 = y value
            QCAP_PTZ_CMD_PAN_TILT_SPEED             = (0x00000003),         // p0 = x speed, p1 = y speed
            QCAP_PTZ_CMD_STORE_PRESET               = (0x00000004),         // p0 = store index
            QCAP_PTZ_CMD_RECALL_PRESET              = (0x00000005),         // p0 = recall index
            QCAP_PTZ_CMD_AUTO_FOCUS                 = (0x00000006),         // no arg
            QCAP_PTZ_CMD_FOCUS_VALUE                = (0x00000007),         // p0 = focus value
            QCAP_PTZ_CMD_FOCUS_SPEED                = (0x00000008),         // p0 = focus speed
            QCAP_PTZ_CMD_WHITE_BALANCE_AUTO         = (0x00000009),         // no arg
            QCAP_PTZ_CMD_WHITE_BALANCE_INDOOR       = (0x0000000A),         // no arg
            QCAP_PTZ_CMD_WHITE_BALANCE_OUTDOOR      = (0x0000000B),         // no arg
            QCAP_PTZ_CMD_WHITE_BALANCE_ONESHOT      = (0x0000000C),         // no arg
            QCAP_PTZ_CMD_WHITE_BALANCE_MANUAL       = (0x0000000D),         // p0 = r gain, p1 = b gain
            QCAP_PTZ_CMD_EXPOSURE_AUTO              = (0x0000000E),         // no arg
            QCAP_PTZ_CMD_EXPOSURE_MANUAL            = (0x0000000F),         // p0 = shutter speed(us), p1 = gain
            QCAP_PTZ_CMD_PTZ_FLIP                   = (0x00000010),         // p0 = hflip, p1 = vflip, p2 = half disable
        };

        /// <summary>
        /// LEFT and NEAR are both 0, and RIGHT and FAR are both 2, so each pair is interchangeable.
        /// ToString on 0 or 2 may return either name of the pair.
        /// </summary>
        public enum StringAlignmentEnum : uint
        {
            QCAP_STRING_ALIGNMENT_STYLE_LEFT        = (0x00000000),
            QCAP_STRING_ALIGNMENT_STYLE_NEAR        = (0x00000000),
            QCAP_STRING_ALIGNMENT_STYLE_CENTER      = (0x00000001),
            QCAP_STRING_ALIGNMENT_STYLE_RIGHT       = (0x00000002),
            QCAP_STRING_ALIGNMENT_STYLE_FAR         = (0x00000002),
        }

        /// <summary>
        /// The transport protocols are consecutive indexes from 0 to 2, and the default 0 is UDP.
        /// </summary>
        public enum SipTransportProtocol : uint
        {
            QCAP_SIP_TRANSPORT_PROTOCOL_UDP = (0x00000000),
            QCAP_SIP_TRANSPORT_PROTOCOL_TCP = (0x00000001),
            QCAP_SIP_TRANSPORT_PROTOCOL_TLS = (0x00000002),
        }

        #endregion
    }
}
