/*
 * Abstract serializable base that gives each derived master model a seq field.
 */
using System;

[Serializable]
public abstract class MasterModel
{
	public int seq;
}
