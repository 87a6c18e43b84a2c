using ContentEngine.Core.Validation;
using System;
using System.Collections.Generic;

namespace ContentEngine.Core.Interfaces
{
    /// <summary>
    /// Checks pocos of the kinds it accepts; handed to Validators.Add by its owner.
    /// </summary>
    public interface IPocoValidator
    {
        bool CanValidate(IPoco poco);
        IList<ValidationIssue> Validate(IRepo<IPoco, Guid> repo, IPoco poco, string currentLang);
    }
}
