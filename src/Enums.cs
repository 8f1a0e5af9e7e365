namespace ralletia
{
    /// <summary>
    /// Access levels in login order: a level below ulOpti is asked to log in before optimizing.
    /// </summary>
    public enum UsrLvl { ulUser, ulEng, ulSu, ulUpg, ulOpti, ulMove, ulZero }

    public enum VerifyCodeState { Initial, WaitforWriteDone }

    public enum ComSta { csClosed, csOpened }

    public enum LsrSelfTestStep { ssModeOff, ssModeStart, ssModeWait, ssModeDone }

    public enum MoveUpdate { muIdle, muSet }
}
