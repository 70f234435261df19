/*
 * Defines the schema-tree node kinds for tables, views, columns and variables. Each kind fixes its
 * Type to one NodeType value and fills inherited members from its constructor arguments. Table and
 * view nodes start with an empty Columns list that AddColumn appends to, while column and variable
 * nodes leave Columns unset.
 */
namespace Devart.SSIS.Common.Design {
    using System;
    using System.Collections.Generic;

    using Devart.SSIS.Common;

    internal class TableNode : SchemaNode {

        public TableNode(string name) {
            this.Name = name;
            // Columns is created here so AddColumn can append without first checking for null.
            this.Columns = new List<ColumnNode>();
        }

        public override NodeType Type {
            get { return NodeType.Table; }
        }
        /// <summary>
        /// Columns are appended in call order, and no duplicate check is made.
        /// </summary>
        public void AddColumn(ColumnNode column) {
            this.Columns.Add(column);
        }
    }

    internal class ColumnNode : SchemaNode {
        public ColumnNode(string name, string datatype) {
            this.Name = name;
            this.DataType = datatype;
        }

        public override NodeType Type {
            get { return NodeType.Column; }
        }
    }

    internal class ViewNode : SchemaNode {
        public ViewNode(string name) {
            this.Name = name;
            this.Columns = new List<ColumnNode>();
        }

        public override NodeType Type {
            get { return NodeType.View; }
        }
        public void AddColumn(ColumnNode column) {
            this.Columns.Add(column);
        }
    }

    internal class VariableNode : SchemaNode {
        public VariableNode(string name, TypeCode datatype, bool system, string description) {
            this.Name = name;
            // DataType gets a TypeCode here, whereas ColumnNode stores it as a type-name string.
            this.DataType = datatype;
            this.SystemVariable = system;
            this.Description = description;
        }

        public override NodeType Type {
            get { return NodeType.Variable; }
        }
    }
}
