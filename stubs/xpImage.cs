// Stand-in for the host program's SDK types: the host hands its image over as a buffer.
namespace XPression
{
    public interface IxpImage
    {
        int Size { get; }
        byte[] Adapter { get; }
    }

    public class xpImage : IxpImage
    {
        public xpImage(byte[] Adapter)
        {
            this.Adapter = Adapter;
        }

        public int Size
        {
            get { return Adapter.Length; }
        }

        public byte[] Adapter { get; }
    }
}
