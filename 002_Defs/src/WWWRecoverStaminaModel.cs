/*
 * Response wrapper whose vals carries a single stamina value.
 */
using System;

[Serializable]
public class WWWRecoverStaminaModel : WWWModel
{
	public RecoverStaminaModel vals;
}

[Serializable]
public class RecoverStaminaModel
{
	public int sta; // スタミナ
}
