using System.Globalization;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Core {
  /// <summary>
  /// Contains data associated with parameter list of an OpenStream call.  Use this class to create
  /// a package of data to pass between asynchronous callback calls.
  /// </summary>
  internal class OpenStreamAsyncState {
    public Session Connection;
    public ConnectionOptions Options;
    /// <summary>
    /// Returns null when no options are set, so callers must handle a missing culture.
    /// </summary>
    public CultureInfo Culture {
      get {
        if( Options == null ) {
          return null;
        }
        else {
          return Options.StreamCulture;
        }//else
      }//get
    }//Culture
    public IStreamFeatureNegotiator CurrentNegotiator;
    public int MsTimeout;
  }//OpenStreamAsyncState
}//namespace Raldatro.DrareTro.Core
