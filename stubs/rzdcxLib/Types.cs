// Stand-in for RZDCX (rzdcxLib): the UID maker, its UID kinds and the video properties the callers name.
using Dicom;

namespace rzdcxLib
{
    /// <summary>UID kinds; the callers spell each kind in more than one way, so every spelling is a name here.</summary>
    public enum UID_TYPE
    {
        UID_TYPE_STUDY = 0,
        UID_TYPE_SERIES = 1,
        UID_TYPE_INSTANCE = 2,
        UID_STUDY = UID_TYPE_STUDY,
        UID_SERIES = UID_TYPE_SERIES,
        UID_TYPE_SOP_INSTANCE = UID_TYPE_INSTANCE,
        UID_SOP_INSTANCE = UID_TYPE_INSTANCE
    }

    public enum VIDEO_FORMAT
    {
        MPEG_4_VIDEO_H264
    }

    public struct ENCAPSULATED_VIDEO_PROPS
    {
        public int FrameDurationMiliSec;
        public int Height;
        public int width;
        public int NumberOfFrames;
        public int PixelAspectRatioX;
        public int PixelAspectRatioY;
        public VIDEO_FORMAT VideoFormat;
    }

    public class DCXUID
    {
        /// <summary>Every kind gets a fresh UUID-derived (2.25) UID.</summary>
        public string CreateUID(UID_TYPE type)
        {
            return DicomUID.Generate().UID;
        }
    }

    public class DCXUIDClass : DCXUID
    {
    }
}
