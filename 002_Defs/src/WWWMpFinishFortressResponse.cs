/*
 * Reply for a fortress finish, reusing MpResultModel with its points field.
 */
using System;

[Serializable]
public class WWWMpFinishFortressResponse : WWWModel
{
	public MpResultModel vals;
}
