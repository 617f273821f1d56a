/*
 * Serializable pairing of login bonus master data with the user's own login bonus state.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;

[Serializable]
public class LoginBonusModel {
    public LoginBonusMasterModel master;
    public LoginBonusUserModel   user;
}
