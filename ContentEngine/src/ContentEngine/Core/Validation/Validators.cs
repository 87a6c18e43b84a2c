/*
 * Keeps one process-wide list of IPocoValidator instances and runs them over a poco. Validate asks
 * each registered validator, in registration order, whether it can validate the poco. It then
 * merges the issue lists of those that return one. Add, Remove and Clear change the list that
 * every later call sees.
 */
using ContentEngine.Core.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ContentEngine.Core.Validation
{
    public static class Validators
    {
        private static List<IPocoValidator> _registeredValidators;

        public static IList<ValidationIssue> Validate(this IPoco poco, IRepo<IPoco, Guid> repo, string currentLang)
        {
            // Null is returned when no validator applied or every applicable one returned null.
            IList<ValidationIssue> issues = null;

            for (int i = 0; i < RegisteredValidators.Count; i++)
            {
                if (RegisteredValidators[i].CanValidate(poco))
                {
                    IList<ValidationIssue> result = RegisteredValidators[i].Validate(repo, poco, currentLang);

                    if (result != null)
                    {
                        if (issues == null)
                        {
                            // The first list returned is kept and later results are appended to
                            // it, so that list must accept Add.
                            issues = result;
                        }
                        else
                        {
                            for (int j = 0; j < result.Count; j++)
                            {
                                issues.Add(result[j]);
                            }
                        }
                    }
                }
            }

            return issues;
        }

        static List<IPocoValidator> RegisteredValidators
        {
            get
            {
                if (_registeredValidators==null)
                {
                    _registeredValidators = new List<IPocoValidator>();
                }
                return _registeredValidators;
            }
        }

        public static void Add(IPocoValidator v)
        {
            // Duplicates are rejected through Contains, that is, by the validator's Equals.
            if (!RegisteredValidators.Contains(v))
            {
                RegisteredValidators.Add(v);
            }
        }

        public static void Remove(IPocoValidator v)
        {
            if (RegisteredValidators != null && RegisteredValidators.Contains(v))
            {
                RegisteredValidators.Remove(v);
            }
        }

        public static void Clear()
        {
            RegisteredValidators.Clear();
        }
    }
}
