/*
 * Response wrapper whose vals list the GVM members.
 */
using System;

[Serializable]
public class WWWGvmGetMembersResultModel : WWWModel
{
    public GvmGetMembersResultModel vals;
}
