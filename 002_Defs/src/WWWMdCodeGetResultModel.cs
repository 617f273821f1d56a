/*
 * WWWModel response whose vals holds the returned mCode string.
 */
using System;

/// <summary>
/// 通常引き継ぎ用Response
/// </summary>
[Serializable]
public class WWWMdCodeGetResultModel : WWWModel
{
	public MdCodeGetResultModel vals;
}

[Serializable]
public class MdCodeGetResultModel
{
	public string mCode;
}
