using System.Collections.Generic;

namespace LandaTix.Controls.SoundCapture.Filters
{
    /// <summary>Interface for sound filter pipelines</summary>
    public interface ISoundFilterPipeline
    {
        /// <summary>
        /// An IList must be created and returned which contain the objects must be
        /// shown to user in this pipeline
        /// </summary>
        IList<SoundFilter> Filters { get; }
    }
}
