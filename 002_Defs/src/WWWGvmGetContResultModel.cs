/*
 * Response wrapper whose vals hold a GVM event summary.
 */
using System;

[Serializable]
public class WWWGvmGetContResultModel : WWWModel
{
    public GvmContModel vals;
}
