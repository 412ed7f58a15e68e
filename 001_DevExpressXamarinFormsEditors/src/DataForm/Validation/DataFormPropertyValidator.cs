/*
 * Validation runs as a chain of validators, each linked to the next. ProceedValidation runs one
 * validator's check and passes the same dataForm, item and value on to its successor only while no
 * error has been found. ValidatorsChainBuilder collects validator instances and links them so they
 * run in the order they were added. The factory builds two fixed chains from it.
 */
using DevExpress.XamarinForms.Editors;
using System.Collections.Generic;

namespace DevExpress.XamarinForms.DataForm.Validation
{
    internal abstract class DataFormPropertyValidator
    {
        /// <summary>
        /// Next validator in the chain; null marks this one as the last.
        /// </summary>
        DataFormPropertyValidator successor;

        protected abstract ErrorInfo Validate(DataFormView dataForm, DataFormItem formItem, object newValue);

        /// <summary>
        /// Returns the first error in chain order, so later validators never run once one fails;
        /// ErrorInfo.Valid() is returned only after every validator has passed.
        /// </summary>
        public virtual ErrorInfo ProceedValidation(DataFormView dataForm, DataFormItem formItem, object newValue)
        {
            var result = Validate(dataForm, formItem, newValue);
            if(result.HasError)
            {
                return result;
            }
            if(successor == null)
            {
                return ErrorInfo.Valid();
            }
            return successor.ProceedValidation(dataForm, formItem, newValue);
        }
        /// <summary>
        /// Overwrites any earlier link; Build calls this on every validator, passing null for the
        /// last.
        /// </summary>
        public void SetSuccessor(DataFormPropertyValidator successor)
        {
            this.successor = successor;
        }
    }

    internal class ValidatorsChainBuilder
    {
        readonly Stack<DataFormPropertyValidator> validators = new Stack<DataFormPropertyValidator>();

        ValidatorsChainBuilder(DataFormPropertyValidator startValidator)
        {
            validators.Push(startValidator);
        }

        public static ValidatorsChainBuilder StartWith<TValidator>()
            where TValidator : DataFormPropertyValidator, new()
        {
            return new ValidatorsChainBuilder(new TValidator());
        }

        public ValidatorsChainBuilder ContinueWith<TValidator>()
            where TValidator : DataFormPropertyValidator, new()
        {
            validators.Push(new TValidator());
            return this;
        }

        /// <summary>
        /// Popping reverses the push order: after pushing A, B, C, C gets successor null, B gets C,
        /// A gets B, and A is returned. The stack is emptied, so a second call returns null.
        /// </summary>
        public DataFormPropertyValidator Build()
        {
            DataFormPropertyValidator successor = null;
            while(validators.Count > 0)
            {
                var validator = validators.Pop();
                validator.SetSuccessor(successor);
                successor = validator;
            }
            return successor;
        }
    }

    internal static class DataFormPropertyValidatorFactory
    {
        /// <summary>
        /// Data annotations are checked first, then UserEventPropertyValidator.
        /// </summary>
        public static DataFormPropertyValidator CreatePreValidators()
        {
            return ValidatorsChainBuilder
                .StartWith<DataAnnotationsPropertyValidator>()
                .ContinueWith<UserEventPropertyValidator>()
                .Build();
        }

        /// <summary>
        /// Data annotations are checked first, then DataFormDataErrorInfoValidator, then
        /// DataFormNotifyDataErrorInfoValidator.
        /// </summary>
        public static DataFormPropertyValidator CreatePostValidators()
        {
            return ValidatorsChainBuilder
                .StartWith<DataAnnotationsPropertyValidator>()
                .ContinueWith<DataFormDataErrorInfoValidator>()
                .ContinueWith<DataFormNotifyDataErrorInfoValidator>()
                .Build();
        }
    }
}
