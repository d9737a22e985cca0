namespace 놆
{
    public class SessionComment
    {
        public string Comment { get; set; } = a.h.놆();
    }
}
