/*
 * Declares SkillHandler, a parameterless void delegate that ISkillController.Play takes as its
 * argument.
 */
using UnityEngine;

public delegate void SkillHandler();
