// Stand-in for RZDCX (rzdcxLib): a DICOM object (DCXOBJ), its elements (DCXELM) and item lists (DCXOBJIterator), on stubs/Dicom.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Dicom;
using Dicom.IO.Buffer;

namespace rzdcxLib
{
    /// <summary>One element: Init picks the tag and clears the value; the value is stored as given.</summary>
    public class DCXELM
    {
        internal int m_tag;
        internal object m_value;

        public void Init(int tag)
        {
            m_tag = tag;
            m_value = null;
        }

        /// <summary>Set: string, int, DateTime (a DA value), DCXOBJIterator (a sequence) or bytes; get: string, bytes or DCXOBJIterator, null when empty.</summary>
        public object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>Takes length bytes of the file from offset as the value (an OB payload).</summary>
        public void SetValueFromFile(string file, int offset, int length)
        {
            try
            {
                byte[] data = new byte[length];
                using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Position = offset;
                    int n = 0, r;
                    while (n < length && (r = fs.Read(data, n, length - n)) > 0) n += r;
                    if (n < length) throw new EndOfStreamException("File is shorter than the requested length.");
                }
                m_value = data;
            }
            catch (Exception ex)
            {
                throw DCXOBJ.Fail(ex);
            }
        }
    }

    public class DCXELMClass : DCXELM
    {
    }

    /// <summary>A list of objects walked with AtEnd/Get/Next: the items of a sequence or the answers to a query.</summary>
    public class DCXOBJIterator
    {
        internal readonly List<DCXOBJ> m_items = new List<DCXOBJ>();
        private int m_pos;

        public void Insert(DCXOBJ o) { m_items.Add(o); }

        public bool AtEnd() { return m_pos >= m_items.Count; }

        public DCXOBJ Get()
        {
            if (AtEnd()) throw new COMException("Iterator is at its end.");
            return m_items[m_pos];
        }

        public void Next() { if (m_pos < m_items.Count) m_pos++; }
    }

    /// <summary>A dataset: elements inserted by tag (a copy, so one DCXELM can be reused), read from and saved to Part 10 files.</summary>
    public partial class DCXOBJ
    {
        // Strings go to and come from bytes in the ANSI code page of a Thai Windows, as RZDCX does.
        internal static readonly Encoding Ansi = Encoding.GetEncoding(874);

        internal DicomDataset m_ds = new DicomDataset(DicomTransferSyntax.ExplicitVRLittleEndian) { AutoValidate = false };

        internal DCXOBJ(DicomDataset ds) { m_ds = ds; }

        public DCXOBJ() { }

        internal static COMException Fail(Exception ex)
        {
            return ex as COMException ?? new COMException(ex.Message, ex);
        }

        internal static DicomTag TagOf(int tag)
        {
            return new DicomTag((ushort)(tag >> 16), (ushort)(tag & 0xFFFF));
        }

        private static bool IsText(DicomTag tag)
        {
            DicomVR vr = tag.DictionaryEntry.ValueRepresentations[0];
            return vr == DicomVR.PN || vr == DicomVR.LO || vr == DicomVR.SH || vr == DicomVR.LT || vr == DicomVR.ST;
        }

        public void insertElement(DCXELM e)
        {
            try
            {
                DicomTag tag = TagOf(e.m_tag);
                object v = e.m_value;
                if (v is DCXOBJIterator it)
                {
                    var items = new List<DicomDataset>();
                    foreach (DCXOBJ o in it.m_items) items.Add(o.m_ds);
                    m_ds.AddOrUpdate(new DicomSequence(tag, items.ToArray()));
                    return;
                }
                if (v is byte[] bytes)
                {
                    if (bytes.Length % 2 != 0) Array.Resize(ref bytes, bytes.Length + 1);
                    m_ds.AddOrUpdate(new DicomOtherByte(tag, new MemoryByteBuffer(bytes)));
                    return;
                }
                string s = v is DateTime d ? d.ToString("yyyyMMdd", CultureInfo.InvariantCulture)
                    : Convert.ToString(v, CultureInfo.InvariantCulture) ?? string.Empty;
                if (IsText(tag))
                {
                    m_ds.AddOrUpdate(TextElement(tag, Ansi.GetBytes(s)));
                }
                else if (s.Length == 0)
                {
                    m_ds.AddOrUpdate<string>(tag);
                }
                else
                {
                    m_ds.AddOrUpdate(tag, s);
                }
            }
            catch (Exception ex)
            {
                throw Fail(ex);
            }
        }

        private static DicomItem TextElement(DicomTag tag, byte[] data)
        {
            DicomVR vr = tag.DictionaryEntry.ValueRepresentations[0];
            var buf = new MemoryByteBuffer(data);
            if (vr == DicomVR.PN) return new DicomPersonName(tag, Ansi, buf);
            if (vr == DicomVR.LO) return new DicomLongString(tag, Ansi, buf);
            if (vr == DicomVR.SH) return new DicomShortString(tag, Ansi, buf);
            if (vr == DicomVR.LT) return new DicomLongText(tag, Ansi, buf);
            return new DicomShortText(tag, Ansi, buf);
        }

        /// <summary>The element of that tag in this object (not inside its sequences); a missing tag throws.</summary>
        public DCXELM getElementByTag(int tag)
        {
            try
            {
                DicomTag t = TagOf(tag);
                if (!m_ds.Contains(t)) throw new COMException("Element not found: " + tag.ToString("X8"));
                var e = new DCXELM();
                e.Init(tag);
                if (m_ds.TryGetSequence(t, out DicomSequence seq))
                {
                    var it = new DCXOBJIterator();
                    foreach (DicomDataset item in seq.Items) it.Insert(new DCXOBJ(item));
                    e.m_value = it;
                }
                else if (IsText(t))
                {
                    string s = Ansi.GetString(m_ds.GetDicomItem<DicomElement>(t).Buffer.Data).TrimEnd('\0', ' ');
                    e.m_value = s.Length == 0 ? null : s;
                }
                else
                {
                    string s = string.Join("\\", m_ds.GetValues<string>(t));
                    e.m_value = s.Length == 0 ? null : s;
                }
                return e;
            }
            catch (Exception ex)
            {
                throw Fail(ex);
            }
        }

        public void openFile(string path)
        {
            try
            {
                DicomFile f = DicomFile.Open(path, FileReadOption.ReadAll);
                m_ds = f.Dataset;
            }
            catch (Exception ex)
            {
                throw Fail(ex);
            }
        }

        /// <summary>Writes a Part 10 file; its meta group comes from the SOP Class and Instance UIDs.</summary>
        public void saveFile(string path)
        {
            try
            {
                new DicomFile(m_ds).Save(path);
            }
            catch (Exception ex)
            {
                throw Fail(ex);
            }
        }
    }

    public class DCXOBJClass : DCXOBJ
    {
    }
}
