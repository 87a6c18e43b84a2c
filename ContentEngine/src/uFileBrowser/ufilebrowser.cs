/*
 * Declares a callback type that takes a single path string.
 */
using UnityEngine;
using UnityEngine.UI;

namespace uFileBrowser
{
    public delegate void FileBrowserCallback (string path);
}
