/*
 * Collects FileInfo and DirectoryInfo entries under SourceDirectory into the public Files and Dirs
 * lists. SearchFiles and SearchDirs clear their own list, then call either a one-level finder or
 * its recursive wrapper, which runs the finder on a directory and then recurses into each
 * subdirectory. Errors are swallowed per directory, so unreadable or missing paths just yield
 * fewer entries.
 */
using System;
using System.Collections;
using System.IO;

namespace qArchiver
{
    public class DirSearcher
    {

        // private stuff

        private string fSourceDirectory = string.Empty;
        private string fExtensions = string.Empty;

        // public stuff

        public string SourceDirectory
        {
            get { return fSourceDirectory; }
            set { fSourceDirectory = value; }
        }

        public string Extensions
        {
            get
            {
                // An empty value is replaced by "*.*" and stored, so later reads see it; null is
                // kept and makes the Split in FindFiles throw, which its catch swallows.
                if (fExtensions == string.Empty)
                {
                    fExtensions = "*.*";
                }
                return fExtensions;
            }
            set { fExtensions = value; }
        }

        // the found files are stored in the fields Files and Dirs

        public ArrayList Files = new ArrayList();
        public ArrayList Dirs = new ArrayList();


        public DirSearcher()
        {

        }

        public DirSearcher(string sourceDir)
        {
            SourceDirectory = sourceDir;
        }

        // methods

        // find files and directorys

        void FindFiles(DirectoryInfo baseDir)
        {
            try
            {
                // For "*.txt;*.log" each pattern gets its own GetFiles call, so a file matching
                // two patterns is added twice.
                string[] exts = Extensions.Split(';');
                foreach (string ext in exts)
                {
                    foreach (FileInfo fileInfo in baseDir.GetFiles(ext))
                    {
                        Files.Add(fileInfo);
                    }
                }
            }
            catch
            {
            }
        }

        void FindDirs(DirectoryInfo baseDir)
        {
            try
            {
                foreach (DirectoryInfo dirInfo in baseDir.GetDirectories("*"))
                {
                    Dirs.Add(dirInfo);
                }
            }
            catch
            {
            }
        }

        void FindAllFiles(DirectoryInfo baseDir)
        {
            try
            {
                FindFiles(baseDir);
                // If listing subdirectories fails, that whole subtree is skipped, but files
                // already found here stay in Files.
                foreach (DirectoryInfo dirInfo in baseDir.GetDirectories())
                {
                    FindAllFiles(dirInfo);
                }
            }
            catch
            {
            }
        }

        void FindAllDirs(DirectoryInfo baseDir)
        {
            try
            {
                FindDirs(baseDir);
                // Dirs gets each level's children before recursing, so it ends up holding every
                // descendant directory, not only leaves.
                foreach (DirectoryInfo dirInfo in baseDir.GetDirectories())
                {
                    FindAllDirs(dirInfo);
                }
            }
            catch
            {
            }
        }

        // search files and directories

        public void SearchFiles(bool searchSubDirectories)
        {
            Files.Clear();
            // An empty or null SourceDirectory makes this constructor throw to the caller, since
            // it sits outside any catch.
            DirectoryInfo baseDirInfo = new DirectoryInfo(SourceDirectory);
            if (searchSubDirectories)
            {
                FindAllFiles(baseDirInfo);
            }
            else
            {
                FindFiles(baseDirInfo);
            }
        }

        public void SearchDirs(bool searchSubDirectories)
        {
            // Only Dirs is cleared; Files keeps the results of earlier searches.
            Dirs.Clear();
            DirectoryInfo baseDirInfo = new DirectoryInfo(SourceDirectory);
            if (searchSubDirectories)
            {
                FindAllDirs(baseDirInfo);
            }
            else
            {
                FindDirs(baseDirInfo);
            }
        }

    }
}
