/*
 * Response wrapper whose vals payload carries one integer, monMax.
 */
using System;

[Serializable]
public class WWWExtMonsterBoxResultModel : WWWModel
{
	public ExtMonsterBoxResultModel vals;
}

[Serializable]
public class ExtMonsterBoxResultModel
{
	public int monMax;
}
