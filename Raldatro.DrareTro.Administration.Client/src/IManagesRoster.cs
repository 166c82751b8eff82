/*
 * Contract for internal types that expose a managed roster together with a Session.
 */
using Raldatro.DrareTro.Administration.ManagedRosters;
using Raldatro.DrareTro.Core;

namespace Raldatro.DrareTro.Administration.Client
{
  internal interface IManagesRoster
  {
    ManagedRoster ManagedRoster { get; }
    Session Session { get; }
  } //IManagesRoster
} //Raldatro.DrareTro.Administration.Client
