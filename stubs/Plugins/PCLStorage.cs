// Stand-in for PCLStorage: files and folders on disk, local storage being the Personal folder.
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Only two of the real library's options exist here: GenerateUniqueName and FailIfExists are
    /// absent.
    /// </summary>
    public enum CreationCollisionOption
    {
        ReplaceExisting,
        OpenIfExists
    }

    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    /// <summary>
    /// The real interface also has Name and methods to look up, list and delete entries, but only
    /// these members exist here.
    /// </summary>
    public interface IFolder
    {
        string Path { get; }
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> GetFileAsync(string name);
    }

    public interface IFile
    {
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess);
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new DesktopFileSystem();
    }

    class DesktopFileSystem : IFileSystem
    {
        public IFolder LocalStorage => new FileSystemFolder(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
    }

    class FileSystemFolder : IFolder
    {
        public FileSystemFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            string path = System.IO.Path.Combine(Path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new FileSystemFolder(path));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            string path = System.IO.Path.Combine(Path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting || !File.Exists(path))
                File.Create(path).Dispose();
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }

        public Task<IFile> GetFileAsync(string name)
        {
            string path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path))
                throw new FileNotFoundException("File does not exist: " + path, path);
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }
    }

    class FileSystemFile : IFile
    {
        public FileSystemFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Task<Stream> OpenAsync(FileAccess fileAccess)
        {
            System.IO.FileAccess access = fileAccess == FileAccess.Read ? System.IO.FileAccess.Read : System.IO.FileAccess.ReadWrite;
            return Task.FromResult<Stream>(File.Open(Path, FileMode.Open, access));
        }
    }
}
