namespace LandaTix.Code.Enums
{
    /// <summary>
    /// Content kind of a chat message (the message's contenttype field); txt is 0, the value of an
    /// unset field.
    /// </summary>
    public enum EnumContentType
    {
        txt = 0,
        img = 1,
        @file = 2,
        voice = 3,
        video = 4,
        imgtxt = 5,
        imgtxtlink = 6,
        location = 7,
        appcard = 8,
        template = 9,
        txtlink = 10,
        questions = 11,
        txtlist = 12,
        form = 13,
        leaveform = 14,
    }
}
