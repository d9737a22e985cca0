namespace Common.Models
{
    public class ThreadState
    {
        public byte[] Buffer;
        public int Amount;
    }
}
