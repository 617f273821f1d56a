/*
 * Serializable player record built on UserInfoModel: one lead monster and three sub slots, each
 * stored as id, Lv and Slv, plus the vCogs and vEmbs arrays.
 */
using System;

[Serializable]
public class CommonPlayerModel : UserInfoModel
{
    public int uid;
    public int lMid;
    public int lMonLv;
    public int lMonSlv;
    public int sub1Mid;
    public int sub1Lv;
    public int sub1Slv;
    public int sub2Mid;
    public int sub2Lv;
    public int sub2Slv;
    public int sub3Mid;
    public int sub3Lv;
    public int sub3Slv;
    public int[] vCogs;
    public int[] vEmbs;
}
