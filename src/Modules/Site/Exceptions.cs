using Volo.Abp;

namespace QuaviNia.XTime.Site.Exceptions;

/// <summary>
/// The asked-for data does not exist. The argument names what was looked for; answered as 400.
/// </summary>
public class DataNotExistsErrorException(string name)
    : BusinessException("XTime:DataNotExists", $"Data does not exist: {name}");

/// <summary>
/// The data to create exists already; answered as 400.
/// </summary>
public class DataAlreadyExistsErrorException(string name)
    : BusinessException("XTime:DataAlreadyExists", $"Data already exists: {name}");

/// <summary>
/// A parameter has a wrong value; answered as 400.
/// </summary>
public class ParameterValueErrorException(string name)
    : BusinessException("XTime:ParameterValueError", $"Wrong parameter value: {name}");

/// <summary>
/// The user is registered already; answered as 400.
/// </summary>
public class UserAlreadyRegisterErrorException(string name)
    : BusinessException("XTime:UserAlreadyRegister", $"User already registered: {name}");

/// <summary>
/// The verification code is wrong or expired; answered as 400.
/// </summary>
public class VerificationCodeErrorException(string name = null)
    : BusinessException("XTime:VerificationCodeError", $"Wrong verification code: {name}");
