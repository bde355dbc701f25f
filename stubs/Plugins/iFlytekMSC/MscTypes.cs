// Constants of the iFlytek MSC speech SDK that AudioRecognizer passes to the native "msc" library
// (values as the SDK's msp_errors.h / msp_types.h give them). The library itself is not here.
public enum ErrorCode
{
    MSP_SUCCESS = 0,
}

public enum EpStatus
{
    MSP_EP_LOOKING_FOR_SPEECH = 0,
}

public enum RecogStatus
{
    MSP_REC_STATUS_SUCCESS = 0,
}

public enum AudioStatus
{
    MSP_AUDIO_SAMPLE_LAST = 4,
}
