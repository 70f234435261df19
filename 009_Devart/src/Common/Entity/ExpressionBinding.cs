/*
 * Pairs an expression with the variable it is bound to. The variable is given either as a plain
 * name or as a ParameterReference. Once a ParameterReference is present, it is the source of the
 * name, and the name can no longer be set directly. ExpressionWalker visits Expression through
 * VisitBinding, and it signals leaving the binding's scope through VisitBindingTarget.
 */
using System;

namespace Devart.Common.Entity
{
    class ExpressionBinding
    {
        private string variableName;
        private DbExpression expression;
        private ParameterReference variable;

        public ExpressionBinding(DbExpression expression, string variableName)
        {
            this.Expression = expression;
            this.variableName = variableName;
        }

        public ExpressionBinding(DbExpression expression, ParameterReference variable)
        {
            this.Expression = expression;
            this.Variable = variable;
        }

        public DbExpression Expression
        {
            get
            {
                return this.expression;
            }
            set
            {
                this.expression = value;
            }
        }

        public ParameterReference Variable
        {
            get
            {
                return this.variable;
            }
            set
            {
                this.variable = value;
            }
        }

        /// <summary>
        /// Prefers the reference: with Variable set to p, this returns p.Name() and ignores any
        /// stored string. If Variable is null, the string from the constructor or the setter is
        /// returned.
        /// </summary>
        public string VariableName
        {
            get
            {
                if (Variable != null)
                {
                    return this.Variable.Name();
                }
                else
                {
                    return this.variableName;
                }
            }
            // Assigning a name while a ParameterReference is attached throws
            // InvalidOperationException. If Variable is first set back to null, the assignment
            // succeeds.
            set
            {
                if (Variable != null)
                {
                    throw new InvalidOperationException("DbVariableReferenceExpression exists");
                }
                this.variableName = value;
            }
        }
    }
}
