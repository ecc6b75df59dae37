/*
 * Contract for a platform image picker, given a title, output file name and maximum size.
 */
using UnityEngine;

namespace Kakera
{
    internal interface IPicker
    {
        void Show(string title, string outputFileName, int maxSize);
    }
}
