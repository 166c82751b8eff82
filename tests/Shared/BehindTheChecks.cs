using System;
using System.Reflection;

/// <summary>
/// Sets, in this test process only, the state of the library's expiry check (004's ResourceTimeout) and of the
/// edition check (010's LicenseInfo), so that a test begins behind them; disposing it puts the product's state back.
/// Nothing in the product does this.
/// </summary>
public sealed class BehindTheChecks : IDisposable
{
    static readonly FieldInfo Timeout = Field("Raldatro.DrareTro.Base.ResourceTimeout, Raldatro.DrareTro", "_timeout");
    static readonly FieldInfo Edition = Field("Raldatro.Licensing.LicenseInfo, Raldatro.DrareTro.Server.ServerCore", "_edition");
    readonly object _timeout = Timeout.GetValue(null), _edition = Edition?.GetValue(null);

    public static BehindTheChecks Pass(string edition = "Core")
    {
        var saved = new BehindTheChecks();
        Timeout.SetValue(null, DateTime.MaxValue);
        Edition?.SetValue(null, Enum.Parse(Edition.FieldType, edition));
        return saved;
    }

    static FieldInfo Field(string type, string name)
    {
        Type t = Type.GetType(type, name == "_timeout");
        return t?.GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
    }

    public void Dispose()
    {
        Timeout.SetValue(null, _timeout);
        Edition?.SetValue(null, _edition);
    }
}
