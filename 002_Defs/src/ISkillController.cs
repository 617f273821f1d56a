/*
 * Defines a contract whose single Play method receives a SkillHandler callback.
 */
using UnityEngine;

public interface ISkillController
{
	void Play(SkillHandler m);
}
