/*
 * Response wrapper whose vals hold the GVM battle state.
 */
using System;

[Serializable]
public class WWWGvmGetBattleResultModel : WWWModel
{
    public GvmGetBattleResultModel vals;
}
