/*
 * Keeps a static table of CDN URLs, each with a CdnState, and chooses the URL the game uses.
 * SetCdn merges a URL list with states saved in PlayerPrefs and picks a current URL. GetCdn
 * returns that choice, or picks one at random or by state search. SwitchCdn marks the current URL
 * OutOfService and searches again. The table is saved as JSON after SetCdn and SwitchCdn.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class CdnStrategy
{
    #region private member

    /// <summary>
    /// Maps URL to state and keeps URLs from every SetCdn call, not only the latest list.
    /// </summary>
    private static Dictionary<string, CdnState> _cdnTable = new Dictionary<string, CdnState>();

    private static System.Random _random = new System.Random();

    /// <summary>
    /// Stays null until SetCdn finds an Available URL or GetCdn picks one. Once set, GetCdn returns
    /// it unchanged.
    /// </summary>
    private static string _currentCdn = null;

    private const string CDN_SERIALIZED_KEY = "CdnInfo";

    #endregion

    #region public interface

    /// <summary>
    /// set cdn url
    /// </summary>
    public static void SetCdn(string[] cdnUrls)
    {
        // A null result means nothing was stored or every stored URL was out of service, so each
        // URL starts Available.
        var loadedCdnTable = _LoadFromLocal();
        for (int i = 0; i < cdnUrls.Length; i++)
        {
            string url   = cdnUrls[i];
            CdnState state = CdnState.Available;
            if (loadedCdnTable != null && loadedCdnTable.ContainsKey(url))
            {
                state = loadedCdnTable[url];
            }

            // The last Available URL in the array wins. For a, b, c with b stored OutOfService,
            // _currentCdn ends as c. If none are Available, it keeps its old value.
            if (state == CdnState.Available)
            {
                _currentCdn = url;
            }

            if (!_cdnTable.ContainsKey(url))
            {
                _cdnTable.Add(url, state);
            }
            else
            {
                _cdnTable[url] = state;
            }
        }

        _Save();
    }

    /// <summary>
    /// get cdn url with circle find
    /// </summary>
    public static string GetCdn(bool forceDoRandom = false)
    {
        if (_currentCdn != null)
        {
            return _currentCdn;
        }
        if (forceDoRandom)
        {
            _currentCdn = _RandomCdn();
        }

        else
        {
            _RoundFind();
        }

        return _currentCdn;
    }

    /// <summary>
    /// switch cdn url to another
    /// </summary>
    public static string SwitchCdn()
    {
        if (_currentCdn == null)
        {
            return string.Empty;
        }

        _cdnTable[_currentCdn] = CdnState.OutOfService;
        // If no entry matches any searched state, _currentCdn stays on the URL just marked
        // OutOfService.
        _RoundFind();

        _Save();

        Debug.Log("switch cdn: " + _currentCdn);
        return _currentCdn;
    }

    #endregion

    #region series functions

    /// <summary>
    /// circle find cdn url
    /// </summary>
    static void _RoundFind()
    {
        // With n enum names this tries integer values 0 to n-2 in order and stops at the first
        // state some entry has.
        int searchedStateCount = System.Enum.GetNames(typeof(CdnState)).GetLength(0) - 1;

        for (int i = 0; i < searchedStateCount; i++)
        {
            if (_Find((CdnState)i, ref _currentCdn))
            {
                return;
            }
        }
    }

    static bool _Find(CdnState state, ref string url)
    {
        bool find = false;
        foreach (var pair in _cdnTable)
        {
            if (pair.Value == state)
            {
                find = true;
                url = pair.Key;

                // The match is marked InUse. The loop ends straight after this write, so
                // enumeration never continues over the changed dictionary.
                _cdnTable[url] = CdnState.InUse;
                break;
            }
        }

        return find;
    }

    /// <summary>
    /// random select one
    /// </summary>
    static string _RandomCdn()
    {
        string url = null;
        if (_cdnTable.Count == 0)
        {
            return null;
        }

        // Walks the enumeration to a uniformly drawn position. The pick is not marked InUse.
        int index = _random.Next(_cdnTable.Count);
        int i = 0;
        foreach (var pair in _cdnTable)
        {
            if (index == i)
            {
                url = pair.Key;
                break;
            }
            ++i;
        }

        return url;
    }

    #endregion

    #region local data load and save

    private static Dictionary<string, CdnState> _LoadFromLocal()
    {
        if (!PlayerPrefs.HasKey(CDN_SERIALIZED_KEY))
        {
            return null;
        }

        string info = PlayerPrefs.GetString(CDN_SERIALIZED_KEY);
        var Table = JsonMapper.ToObject<Dictionary<string, CdnState>>(info);

        int outOfServiceCounter = 0;
        foreach (var state in Table.Values)
        {
            if (state == CdnState.OutOfService)
            {
                ++outOfServiceCounter;
            }
        }

        // Also true for an empty stored table. Deleting the key gives every URL a fresh start.
        if (outOfServiceCounter == Table.Count)
        {
            Table = null;
            PlayerPrefs.DeleteKey(CDN_SERIALIZED_KEY);
        }
        return Table;
    }

    private static void _Save()
    {
        // An empty table never overwrites what is already stored.
        if (_cdnTable.Count == 0)
        {
            return;
        }
        string info = JsonMapper.ToJson(_cdnTable);
        PlayerPrefs.SetString(CDN_SERIALIZED_KEY, info);
    }
    #endregion
}
