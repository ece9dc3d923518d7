/*
 * Holds the outcome of an Ajax request: a message, a data object of any type, a success flag, a
 * ticket string and the IsTokenNull flag. Every property only reads or writes its private backing
 * field, with no checks or conversions, so the strings and data stay null and the flags false
 * until a caller sets them. The lowercase property names are kept as they stand, because any
 * name-based serializer sees them as the member names.
 */
namespace VeldaVia.Client.Common
{
  using eTx3cVImML9DIa6P9h;
  using System.Diagnostics;
  using System.Runtime.CompilerServices;

  /// <summary>
  /// The entity class of Ajax request, with IsTokenNull property to check Token state of session
  /// </summary>
  public class JsonResponse
  {
    /// <summary>
    /// All five backing fields are hidden from the debugger's variable view, so values are
    /// inspected through the properties instead.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _message;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private object _data;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _success;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _ticket;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool _isTokenNull;

    public string message
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => _message;
      [MethodImpl(MethodImplOptions.NoInlining)] set => _message = value;
    }

    public object data
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => _data;
      [MethodImpl(MethodImplOptions.NoInlining)] set => _data = value;
    }

    public bool success
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => _success;
      [MethodImpl(MethodImplOptions.NoInlining)] set => _success = value;
    }

    public string ticket
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => _ticket;
      [MethodImpl(MethodImplOptions.NoInlining)] set => _ticket = value;
    }

    public bool IsTokenNull
    {
      [MethodImpl(MethodImplOptions.NoInlining)] get => _isTokenNull;
      [MethodImpl(MethodImplOptions.NoInlining)] set => _isTokenNull = value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public JsonResponse() => eubSsbdK97gmqXthiQ.eUc9bjVI2hakELayvm.sIPFopLzJJlbk();
  }
}
