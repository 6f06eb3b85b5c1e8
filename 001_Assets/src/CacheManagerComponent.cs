/*
 * Shows and clears the disk size of four groups of cache directories. Start builds the directory
 * lists, gives each list to its LineComponent, then starts one size computation per line.
 * ClearCache takes a clicked line, deletes the files directly inside that line's directories, and
 * recomputes its size. Only top-level files are counted or deleted; subdirectories and their
 * contents are left alone.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Controllers.Applications;
using Assets.Scripts.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using CaldaLix;

public class CacheManagerComponent : MonoBehaviour
{
    [SerializeField]
    private Button _closeButton;

    [SerializeField]
    private LineComponent _imagesLine;

    [SerializeField]
    private LineComponent _animatedBackgroundsLine;

    [SerializeField]
    private LineComponent _soundtracksLine;

    [SerializeField]
    private LineComponent _otherLine;

    private string[] _imagesDirectories;

    private string[] _animatedBackgroundsDirectories;

    private string[] _soundtracksDirectories;

    private string[] _otherDirectories;

    private void Start()
    {
        // InitPaths must run first, because the Init calls below pass the arrays it fills and
        // those arrays would still be null otherwise.
        this.InitPaths();
        this._imagesLine.Init(_imagesDirectories);
        this._animatedBackgroundsLine.Init(_animatedBackgroundsDirectories);
        this._soundtracksLine.Init(_soundtracksDirectories);
        this._otherLine.Init(_otherDirectories);

        // RefreshSizeCoroutine reads each line's Directories, so the sizes are computed only after
        // every line has been given its list.
        this.RefreshSize(_imagesLine);
        this.RefreshSize(_animatedBackgroundsLine);
        this.RefreshSize(_soundtracksLine);
        this.RefreshSize(_otherLine);
    }

    private void InitPaths()
    {
        // The images group spans seven contextual folders. The last group mixes one contextual
        // folder with two folders under BusinessPath.CommonPath.
        _imagesDirectories = new string[] { BusinessPath.GetContextualPath("Background"), BusinessPath.GetContextualPath("Poster"),
                                            BusinessPath.GetContextualPath("Silver-Background"), BusinessPath.GetContextualPath("Silver-Poster"),
                                            BusinessPath.GetContextualPath("Default-Background"), BusinessPath.GetContextualPath("Default-Poster"), BusinessPath.GetContextualPath("DownloadedPicture") };

        _animatedBackgroundsDirectories = new string[] { BusinessPath.GetContextualPath("AnimatedBackgrounds") };

        _soundtracksDirectories = new string[] { BusinessPath.GetContextualPath("Soundtracks") };

        _otherDirectories = new string[] { BusinessPath.GetContextualPath("updates"), Path.Combine(BusinessPath.CommonPath, "MireVideo"), Path.Combine(BusinessPath.CommonPath, "Trinnov") };
    }

    public void ClearCache(LineComponent lineClicked)
    {
        StartCoroutine(this.ClearCacheCoroutine(lineClicked));
    }

    /// <summary>
    /// All deletion happens within the coroutine's first step, and only the size refresh follows,
    /// as a nested coroutine. Missing directories are skipped, not created.
    /// </summary>
    public IEnumerator ClearCacheCoroutine(LineComponent lineClicked)
    {
        foreach (var p in lineClicked.Directories)
        {
            var directoryInfo = new DirectoryInfo(p);
            if (directoryInfo != null && directoryInfo.Exists)
            {
                var files = directoryInfo.GetFiles();
                foreach (var f in files)
                {
                    f.Delete();
                }
            }
        }

        yield return this.RefreshSizeCoroutine(lineClicked);
    }

    private void RefreshSize(LineComponent component)
    {
        this.StartCoroutine(this.RefreshSizeCoroutine(component));
    }

    /// <summary>
    /// The coroutine has no yield before its end, so the whole sum and the label update happen in
    /// the frame it starts. A line whose directories are all missing shows 0 B.
    /// </summary>
    private IEnumerator RefreshSizeCoroutine(LineComponent component)
    {
        double size = 0;
        foreach (var p in component.Directories)
        {
            var directoryInfo = new DirectoryInfo(p);
            if (directoryInfo != null && directoryInfo.Exists)
            {
                size += GetDirectorySize(directoryInfo);
            }
        }

        component.UpdateSizeValue(size);

        yield break;
    }

    /// <summary>
    /// Adds the FileInfo.Length of each file directly inside the directory, so nested folders add
    /// nothing. A null directory gives 0.
    /// </summary>
    public static long GetDirectorySize(DirectoryInfo directory)
    {
        long size = 0;
        if (directory == null)
            return 0;

        var files = directory.GetFiles();
        foreach (var f in files)
        {
            size += f.Length;
        }
        return size;
    }
}
