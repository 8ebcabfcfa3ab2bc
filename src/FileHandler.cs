/*
 * Opens the path as a write-only file stream and logs records to it.
 */
using System.IO;
using System.Text;

public class FileHandler : StreamHandler
{

    public FileHandler(string path, FileMode fileMode, Encoding encoding)
        : base(new FileStream(path, fileMode, FileAccess.Write),  encoding)
    {

    }
}
