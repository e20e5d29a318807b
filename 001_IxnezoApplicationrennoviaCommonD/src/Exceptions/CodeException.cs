using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ixnezo.Application.rennovia.Common.Data.Itfc.Exceptions;

/// <summary>
/// The code is not a field. It is stored in Exception.Data under the key "Code", so every
/// constructor must call SetCode exactly once.
/// </summary>
[Serializable]
public class CodeException : Exception
{
	/// <summary>
	/// Gives -1 when no code has been stored.
	/// </summary>
	public int Code => this.GetCode();

	public CodeException(int code, string message, Exception innerException)
		: base(message, innerException)
	{
		this.SetCode(code);
	}

	public CodeException(int code, string message)
		: base(message)
	{
		this.SetCode(code);
	}

	/// <summary>
	/// The message is passed through string.Format, so literal braces in it must be doubled or
	/// Format throws FormatException.
	/// </summary>
	public CodeException(int code, string message, params object[] messageArguments)
		: base(string.Format(message, messageArguments))
	{
		this.SetCode(code);
	}

    public CodeException(int code, string message, Exception innerException, params object[] messageArguments)
        : base(string.Format(message, messageArguments), innerException)
    {
        this.SetCode(code);
    }
}

/// <summary>
/// Messages come from ErrorMessage attributes on the members of TCodeEnum; a member without the
/// attribute gets a generated fallback text.
/// </summary>
public class CodeException<TCodeEnum> : CodeException
	where TCodeEnum : struct, Enum
{
	/// <summary>
	/// The dictionary is static, so each closed generic type gets its own copy. It is filled once,
	/// lazily, and access to it is synchronised by locking on it.
	/// </summary>
	private static readonly IDictionary<int, string> _messageCache = new Dictionary<int, string>();

	public new TCodeEnum Code => (TCodeEnum)Enum.ToObject(typeof(TCodeEnum), this.GetCode());



	public CodeException(TCodeEnum code, Exception innerException)
		: base(Convert.ToInt32(code), ResolveMessage(code), innerException)
	{
    }

    public CodeException(TCodeEnum code)
		: base(Convert.ToInt32(code), ResolveMessage(code))
	{
    }

    public CodeException(TCodeEnum code, params object[] messageArguments)
		: base(Convert.ToInt32(code), ResolveMessage(code, messageArguments))
	{
    }

    public CodeException(TCodeEnum code, Exception innerException, params object[] messageArguments)
        : base(Convert.ToInt32(code), ResolveMessage(code, messageArguments), innerException)
    {
    }

    private static string ResolveMessage(TCodeEnum code, params object[] messageArguments)
    {
        int codeValue = Convert.ToInt32(code);

        string template;
        lock (_messageCache)
        {
            // Fills the whole cache on first use only; it is never rebuilt after that.
            if (_messageCache.Count == 0)
            {
                // GetFields also returns the special value__ instance field; that name is not in the
                // list of member names, so the check below skips it.
                var fields = typeof(TCodeEnum).GetFields();
                var names = Enum.GetNames(typeof(TCodeEnum)).ToArray();
                var values = Enum.GetValues(typeof(TCodeEnum));

                foreach (var field in fields)
                {
                    var customAttribs = field.GetCustomAttributes(typeof(ErrorMessageAttribute), false);
                    var nameIndex = Array.IndexOf(names, field.Name);
                
                    if (nameIndex >= 0)
                    {
                        // The cast to int works only if the enum's underlying type is int; any other
                        // type makes the unbox throw InvalidCastException.
                        var value = (int)(values.GetValue(nameIndex) ?? -1);
                    
                        if (customAttribs.Length == 1)
                        {
                            var attrib = (ErrorMessageAttribute)customAttribs[0];
                            // If two members share one value, the attribute text takes the entry.
                            _messageCache[value] = attrib.ErrorMessage;
                        }
                        else if (!_messageCache.ContainsKey(value))
                        {
                            _messageCache[value] = $"Error message code: {field.Name} [{value}]";
                        }
                    }
                }
            }

            // A code with no enum member throws KeyNotFoundException here.
            template = _messageCache[codeValue];
        }

        return string.Format(template, messageArguments);
    }
}
