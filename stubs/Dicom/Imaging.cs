// Stand-in for fo-dicom: native pixel data built frame by frame into (7FE0,0010).
using System.IO;
using Dicom.IO.Buffer;

namespace Dicom.Imaging
{
	public sealed class DicomPixelData
	{
		readonly DicomDataset _dataset;
		readonly MemoryStream _frames = new MemoryStream();

		DicomPixelData(DicomDataset dataset) { _dataset = dataset; }

		/// <summary>newPixelData starts an empty pixel data element; otherwise frames follow the bytes already there.</summary>
		public static DicomPixelData Create(DicomDataset dataset, bool newPixelData = false)
		{
			var pixelData = new DicomPixelData(dataset);
			var existing = dataset.GetDicomItem<DicomElement>(DicomTag.PixelData);
			if (!newPixelData && existing != null) pixelData._frames.Write(existing.Buffer.Data, 0, existing.Buffer.Data.Length);
			pixelData.Store();
			return pixelData;
		}

		/// <summary>Appends the frame's bytes; NumberOfFrames is the caller's to write.</summary>
		public void AddFrame(IByteBuffer data)
		{
			_frames.Write(data.Data, 0, data.Data.Length);
			Store();
		}

		void Store()
		{
			bool words = _dataset.GetSingleValueOrDefault(DicomTag.BitsAllocated, (ushort)8) > 8;
			var buffer = new MemoryByteBuffer(_frames.ToArray());
			_dataset.AddOrUpdate(DicomElement.Create(DicomTag.PixelData, words ? DicomVR.OW : DicomVR.OB, null, buffer));
		}
	}
}
