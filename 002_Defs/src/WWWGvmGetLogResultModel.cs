/*
 * Response wrapper for GVM logs, which arrive in pages of per entries starting at page sPage. Page
 * numbers are mapped to indexes in logs relative to sPage. PageIndexBegin and PageIndexEnd return
 * -1 for any page that PageContains rejects.
 */
using System;

[Serializable]
public class WWWGvmGetLogResultModel : WWWModel
{
    public GvmLogModel vals;
}

[Serializable]
public class GvmLogDetailModel
{
    public GameUtility.GvmLogDetailType type;
    public string      prm1;
    public long        prm2;
    public long        prm3;
    public long        prm4;
    public string      createdAt;

    public DateTime CreatedAt {
        get {
            return GameUtility.ParseDate(createdAt);
        }
    }
}

[Serializable]
public class GvmLogModel
{
    public int             logFlg;
    public GvmLogDetailModel[] logs;

    public int             per;
    public int             total;
    public int             sPage;

    /// <summary>
    /// Example with per 20, sPage 3 and 45 logs: page 5 starts at index 40 and is contained. Page 6
    /// would start at 60 and is not. Page 2 comes before sPage.
    /// </summary>
    public bool PageContains(int page) {
        if(logs == null) {
            return false;
        }
        if(page < sPage) {
            return false;
        }
        // On the last page by total/per, the page needs at least one entry at its start.
        if(page == sPage + total / per) {
            return ((page - sPage) * per < logs.Length);
        }
        // A page counts as loaded when its first index falls inside logs.
        return ((page - sPage) * per) < logs.Length;
    }

    public bool HasData {
        get {
            return logs != null && 0 < logs.Length;
        }
    }

    /// <summary>
    /// True while entries after the loaded pages remain.
    /// </summary>
    public bool HasNextPage {
        get {
            if(logs == null) {
                return false;
            }
            // Adds the entries before sPage to those loaded. With sPage 3, per 20, 45 logs and
            // total 100, the sum is 85 < 100, so the result is true.
            return (sPage - 1) * per + logs.Length < total;
        }
    }

    public int PageIndexBegin(int page) {
        if(!PageContains(page)) {
            return -1;
        }
        return (page - sPage) * per;
    }

    public int PageIndexEnd(int page) {
        if(!PageContains(page)) {
            return -1;
        }
        // Clamped to the last loaded entry. With per 20, sPage 3 and 45 logs, page 5 ends at 44
        // and page 4 ends at 39.
        return Math.Min((page - sPage + 1) * per, logs.Length) - 1;
    }
}
