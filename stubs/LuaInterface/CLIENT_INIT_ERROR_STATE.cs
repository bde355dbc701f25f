// The game's start-up error codes. They stand here, beside the customised LuaStatic, because its
// error callback (customerFailAction, which ScriptMgr.LuaErrorHandler fills) takes one, and this
// assembly can't see the game's own. Members as the game's code names them; LuaStatic reports
// LuaLoaderError and FailedToAnalyzeLua.
public enum CLIENT_INIT_ERROR_STATE
{
    None,
    FailedToAccessEntrance,
    FailedToAccessV,
    ZeroVersionInV,
    FailedToDownloadResList,
    FailedToDownloadRes,
    VersionOld,
    VersionNew,
    MinorVersionOld,
    FailedToAnalyzeLua,
    WriteDownloadFileFailed,
    LackOfSpace,
    LuaLoaderError,
}
