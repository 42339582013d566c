using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace GalriLix
{
    ///<summary>File facilities.</summary>
    internal static class FileSorter
    {
        #region Data Members -----------------------------------------------------------------------

        /// <summary>
        /// Read by FileDateComparer, which has no instance state; set by SortFiles just before each
        /// sort.
        /// </summary>
        private static bool _ComparisonIsInverted;

        #endregion

        #region Internal Methods -------------------------------------------------------------------

        ///<summary>Sorts <paramref name="filePaths"/> and returns the sorted file paths.</summary>
        ///<param name="sortDescending">Whether to sort files from newer to older. Files are only
        ///compared by date if both of them exist.</param>
        internal static StringCollection SortFiles(StringCollection filePaths,
            bool sortDescending)
        {
            var sortedFilePaths = new StringCollection();
            // Sorting works on a copy, so the caller's collection keeps its order.
            var filePathArray = new string[filePaths.Count];
            filePaths.CopyTo(filePathArray, 0);

            _ComparisonIsInverted = sortDescending;
            // Array.Sort is not stable, so paths that compare equal, such as missing files, may
            // come back in any order.
            Array.Sort(filePathArray, new FileDateComparer());
            sortedFilePaths.AddRange(filePathArray);
            return sortedFilePaths;
        }

        #endregion

        ///<summary>Sorts file paths.</summary>
        private class FileDateComparer : IComparer<string>
        {
            #region IComparer<string> Members ------------------------------------------------------

            /// <summary>
            /// Files that both exist are compared by date; a missing file orders after every
            /// existing one, and two missing files compare equal.
            /// </summary>
            int IComparer<string>.Compare(string leftFilePath, string rightFilePath)
            {
                var leftFile = new FileInfo(leftFilePath);
                var rightFile = new FileInfo(rightFilePath);

                var comparison = 0;
                if (leftFile.Exists && rightFile.Exists)
                {
                    var leftFileLastWriteTime = leftFile.LastWriteTime;
                    comparison = leftFileLastWriteTime.CompareTo(rightFile.LastWriteTime);
                    if (_ComparisonIsInverted)
                    {
                        // Negating reverses the order; CompareTo returns a sign, so this cannot
                        // overflow.
                        comparison = -comparison;
                    }
                }
                else
                {
                    comparison = rightFile.Exists.CompareTo(leftFile.Exists);
                }

                return comparison;
            }

            #endregion
        }
    }
}
