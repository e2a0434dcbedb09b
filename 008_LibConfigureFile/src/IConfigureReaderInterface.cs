/*
 * A reader must also be a loader, so a document is loaded before Read; writing is a separate
 * contract.
 */
namespace LibConfigureFile
{
    //读取配置文件抽象接口
    public interface IConfigureReader : IConfigureLoader
    {
        string Read(string xpath);
    }
    public interface IConfigureWriter
    {
        bool Write(string xpath, string xmlvalue);
    }

    public interface IConfigureLoader
    {
        bool Load(string path);
        bool Unload();
    }
}
