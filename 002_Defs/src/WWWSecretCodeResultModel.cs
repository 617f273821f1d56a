/*
 * Response wrapper whose vals carries a single string code.
 */
using System;

[Serializable]
public class WWWSecretCodeResultModel : WWWModel
{
	public SecretCodeResultModel vals;
}

[Serializable]
public class SecretCodeResultModel
{
	public string sCode;
}
