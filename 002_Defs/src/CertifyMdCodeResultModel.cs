/*
 * Serializable request params and a WWWModel response for an mCode call; result fields sit under
 * vals.
 */
using System;

[Serializable]
public class CertifyMdCodeRequestParams
{
	public int userId;
	public string mCode;
}

[Serializable]
public class WWWCertifyMdCodeResultModel : WWWModel
{
	public CertifyMdCodeResultModel vals;
}

[Serializable]
public class CertifyMdCodeResultModel
{
	public string hash;
	public string name;
	public int lv;
	public int mstone;
}
