/*
 * Abstracts a port that opens, closes and exchanges whole byte arrays.
 */
namespace S16Tool
{
    public interface CommunicationPort
    {
        bool IsOpen { get; }
        int ReadTimeout { get; set; }

        void Open();
        void Close();
        void Write(byte[] data);
        byte[] Read();
    }
}
