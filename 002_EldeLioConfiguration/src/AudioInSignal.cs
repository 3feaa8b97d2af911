namespace EldeLio
  {

  using CALVETIX.IPEmotion.Acquisition.MalApi;

  public class AudioInSignal : SignalNamespace
    {
    // Namespace is set to AUDIO, if groupOption is checked
    public override string NamespacePath
      {
      get
        {
        // The quotes are part of the returned path. Without the option the path is empty.
        return (this.Option_UseNamespace ? "'AUDIO'" : string.Empty);
        }
      }

    /// <summary>
    /// Writes nothing and returns an empty string.
    /// </summary>
    public override string DoExport(DatalogConfigurationWriter iw)
      {
      // please do nothing, audio namespace setting is applied to the AudioIn
      return (string.Empty);
      }
    }
  }
