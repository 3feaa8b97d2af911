namespace EldeLio
{
    /// <summary>
    /// The stated DAN limit of 18h 12min 16s 799ms equals 65536.799 seconds, which is 2^16 seconds
    /// plus 799 milliseconds.
    /// </summary>
    public interface IFileTrigger
    {
        /// <summary>
        /// Trigger for splitting measurement recording in fixed time intervals, e.g. splitting recordings in 15 minute segments but in one single dataset.
        /// This doesn't create a new measurement nor a new dataset but only a continuous sequence of distinct files while in a common timed filesystem parent directory.
        /// For preventing data gaps between two subsequent files it is suggested to used "immediate" trigger formulas instead of delayed action.
        /// Note, that DAN files are artificial and can only provide contiguous recording of 18h 12min 16s 799ms at most. So, counting up to 73 files per day are possible.
        /// </summary>
        string SpanTrigger { set; get; }

    }
}
