// Stand-in for fo-dicom: the byte buffers elements hold.
namespace Dicom.IO.Buffer
{
	public interface IByteBuffer
	{
		byte[] Data { get; }

		uint Size { get; }
	}

	public sealed class MemoryByteBuffer : IByteBuffer
	{
		public MemoryByteBuffer(byte[] data) { Data = data ?? new byte[0]; }

		public byte[] Data { get; }

		public uint Size => (uint)Data.Length;
	}
}
