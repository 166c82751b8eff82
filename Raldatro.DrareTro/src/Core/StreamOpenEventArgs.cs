/*
 * Event data reporting the result of opening a stream: an open or error status, the session ID,
 * the from value and the stream features response. All values are set once by the constructor and
 * exposed read-only.
 */
using System;

namespace Raldatro.DrareTro.Core {
  /// <summary>
  /// Contains the <see cref='StreamOpenEventArgs'/> class for storing
  /// information about connection status.
  /// </summary>
  /// <exclude/>
  public class StreamOpenEventArgs: System.EventArgs {

    #region Enum

    /// <summary>
    /// Only two outcomes exist: the stream opened, or it failed.
    /// </summary>
    public enum StreamStatus {
      StreamOpen,
      StreamError
    }

    #endregion

    #region Members and Accessors

    public string SessionFrom{
      get{
        return this._sessionFrom;
      }
    }

    public string SessionID{
      get{
        return this._sessionID;
      }
    }

    public StreamStatus Status{
      get{
        return this._status;
      }
    }

    public Raldatro.DrareTro.Core.Stream.StreamFeaturesResponse StreamFeatures {
      get{
        return this._streamFeatures;
      }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Arguments are stored as given, so a null session value or null features replace the
    /// empty-string defaults.
    /// </summary>
    public StreamOpenEventArgs(StreamStatus StreamStatus,
      string Session_ID,
      string Session_From,
      Raldatro.DrareTro.Core.Stream.StreamFeaturesResponse features ) {
      this._status = StreamStatus;
      this._sessionID = Session_ID;
      this._sessionFrom = Session_From;
      this._streamFeatures = features;
    }//Constructor

    #endregion

    #region Data Members

    private StreamStatus _status;
    private Raldatro.DrareTro.Core.Stream.StreamFeaturesResponse _streamFeatures;
    /// <summary>
    /// These defaults are always overwritten by the only constructor.
    /// </summary>
    private string _sessionFrom = string.Empty;
    private string _sessionID = string.Empty;

    #endregion
  }//StreamOpenEventArgs
}//namespace Raldatro.DrareTro.Core
