/*
 * Turns a linked class tree, whose root holds the globals and a Main function, into a list of VM
 * assembly instructions. GenerateOutput first fixes the byte sizes of the built-in types and then
 * walks everything reachable from Main. That walk assigns frame offsets and field addresses, and
 * raises UseCount on each variable, function and class it meets. RemoveUnusedSubItems then drops
 * the members whose count stayed zero, the root class is sized, and code is emitted: one NVM_PUSH
 * per kept global, then each function body, class by class. Errors gather in Errors, and the
 * instructions are read back through AssemblyCode.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace dvmcc
{
    public class BinaryGenerator
    {
        /// <summary>
        /// Values are explicit and not contiguous (14 is followed by 20, 33 by 38), so a member's
        /// value cannot be inferred from its position in the list.
        /// </summary>
        public enum VMOpCodes
        {
            //binary op
            NVM_SET1 = 1,
            NVM_SET2 = 2,
            NVM_SET4 = 3,
            NVM_SETBIT = 4,
            NVM_GETI = 5,

            NVM_ADD = 10,
            NVM_MUL = 11,
            NVM_SUB = 12,
            NVM_DIV = 13,
            NVM_MOD = 14,

            //lógico
            NVM_LNOT = 20,
            NVM_AND = 21,
            NVM_OR = 22,
            NVM_XOR = 23,
            NVM_SHL = 24,
            NVM_CMP_LT = 30,
            NVM_CMP_LE = 31,
            NVM_CMP_NE = 32,

            NVM_SIGNATURE = 33,

            NVM_PUSHR = 38, //citesc global
            NVM_ADD_SET = 39, //le operando do sp, add register e seta registrador
            NVM_GETREF = 40, //calcula o endereço de uma variável
            NVM_METH = 46,
            NVM_PUSHS = 47, //Tem parametro endereço e push endereço

            NVM_LBL = 58,
            NVM_POP = 60,
            NVM_PUSH = 62,
            NVM_CONST = 65,
            NVM_PUSHKG = 66,
            NVM_CPYP = 67,
            NVM_EXT = 69,

            NVM_PUSHEG = 70, //push por referência de global
            NVM_PUSHG = 71, //push global

            NVM_LMETH = 72, //Método de biblioteca
            NVM_PMETH = 73, //Método de PEP (usado para internacionalização)
            NVM_JMP = 74,
            NVM_PUSHI = 75, //push indexado invertido
            NVM_R2V = 76, //Registrador para pilha
            NVM_MDEF = 77, //define m;etodo
            NVM_R2VBIT = 78,
            NVM_RET = 82,
            NVM_PUSHKR = 83, //carrega registrador com referenicia do que existe no heap (useado para carregar inicializadores no heap e colocar em endereço de retorno)
            NVM_JNZ = 87,
            NVM_SYSC = 89,
            NVM_JZ = 90,

            NVM_PUSH_4 = 144,

            NVM_CPYP_0 = 145,

            NVM_PUSH_4_000x = 146,

            //Ponto Flutuante
            NVM_FLOAT_ADD = 96,
            NVM_FLOAT_MUL = 97,
            NVM_FLOAT_DIV = 98,

            NVM_FLOAT_L2F = 99,
            NVM_FLOAT_LOG = 100,
            NVM_FLOAT_EXP = 101,
            NVM_FLOAT_F2L = 102
        }

        /// <summary>
        /// One emitted instruction: an opcode, up to four integer operands and a free-text note.
        /// AddAsm fills every field except StackPos, which keeps the struct default of 0.
        /// </summary>
        public struct TVMAsmInstruction
        {
            public VMOpCodes OpCode;
            public int Param1;
            public int Param2;
            public int Param3;
            public int Param4;
            public String Description;
            public int StackPos;

            /// <summary>
            /// The empty setter lets XmlSerializer, which writes only public read/write members,
            /// output this text as an attribute; any value read back is discarded. For NVM_PUSH
            /// with operands 4, 0, 0, 0 and note "var :x" the text is "NVM_PUSH 4 0 0 0; var :x".
            /// </summary>
            [XmlAttribute]
            public string DebugStr
            {
                get { return OpCode.ToString() + " " + Param1 + " " + Param2 + " " + Param3 + " " + Param4 + "; " + Description; }
                set { }
            }
        }

        private TCompilerOption CompilerOptions;
        private TClassDef Global;

        private List<byte>ExeCode;
        private List<byte>ConstCode;
        private List<TVMAsmInstruction>Assembly;
        // The next free offset of the function being sized; its locals follow its parameters.
        private int FrameByteCount;

        /// <summary>
        /// GenerateOutput clears this list rather than replacing it, so the same list object holds
        /// only the latest run's errors.
        /// </summary>
        public List<TParseError>Errors = new List<TParseError>();

        /// <summary>
        /// Needs a prior GenerateOutput, which creates ExeCode and ConstCode; before that,
        /// ExeCode.Count throws NullReferenceException. The result is what Utils.ArrayMerge returns
        /// for the code bytes followed by the constant bytes.
        /// </summary>
        public byte[]GetOutputBinary()
        {
            byte[] o = new byte[ExeCode.Count + ConstCode.Count];
            o = ExeCode.ToArray();
            o = (byte[])Utils.ArrayMerge(ExeCode.ToArray(), ConstCode.ToArray());
            return o;
        }

        /// <summary>
        /// Returns the list itself, not a copy. The next GenerateOutput assigns a new list and
        /// leaves the old one with the caller.
        /// </summary>
        public List<TVMAsmInstruction> AssemblyCode()
        {
            return Assembly;
        }


        /// <summary>
        /// Order matters here. Built-in sizes must be set before any CalcSize call, and Main must
        /// be walked before pruning, because RemoveUnusedSubItems deletes whatever that walk left
        /// at UseCount 0. Without a Main function, only a single error is recorded and no
        /// instructions are emitted.
        /// </summary>
        public void GenerateOutput(TCompilerOption opt, TClassDef CompiledCode)
        {
            CompilerOptions = opt;
            Global = CompiledCode;
            Errors.Clear();

            ExeCode = new List<byte>();
            ConstCode = new List<byte>();
            Assembly = new List<TVMAsmInstruction>();

            // These are static objects shared by every generator, and CalcSize(TVarType) copies
            // sizes from them. Bit and object types get 0 because CalcSize(TClassDef) packs bits
            // into shared bytes instead of giving each one its own slot.
            TDVMCompiler.StdClass_signed_char.ByteSize = 1;
            TDVMCompiler.StdClass_unsigned_char.ByteSize = 1;
            TDVMCompiler.StdClass_signed_short.ByteSize = 2;
            TDVMCompiler.StdClass_unsigned_short.ByteSize = 2;
            TDVMCompiler.StdClass_signed_long.ByteSize = 4;
            TDVMCompiler.StdClass_unsigned_long.ByteSize = 4;
            TDVMCompiler.StdClass_float.ByteSize = 4;
            TDVMCompiler.StdClass_Pointer.ByteSize = 4;
            TDVMCompiler.StdClass_object.ByteSize = 0;
            TDVMCompiler.StdClass_String.ByteSize = 3; // 1 pool number byte followed by 2 pool offset bytes
            TDVMCompiler.StdClass_bit.ByteSize = 0;

            // The lookup result must be a TFunctionDef; null, or any other kind of item, goes to
            // the error branch.
            Object ob = CompiledCode.FindSubItem("Main");
            if (ob is TFunctionDef)
            {
                TFunctionDef mainFunc = (TFunctionDef)ob;
                // Sizes Main's frame and walks its body. This recursively sizes every function,
                // variable and type it refers to and raises their UseCount.
                CalcSize(mainFunc);
                // The root's own count must be non-zero, since RemoveUnusedSubItems returns
                // without pruning anything when the class it is given has UseCount 0.
                CompiledCode.UseCount = CompiledCode.UseCount + 1;

                //Remove unused functions, classes and variables
                RemoveUnusedSubItems(CompiledCode);
                // The root class holds the globals, so sizing it gives the kept ones their
                // addresses.
                CalcSize(CompiledCode);

                //Generate code, starting at main
                GenerateCodeForVarList(CompiledCode);
                // Emits the root's methods and then recurses depth-first into subclasses, so a
                // subclass's functions follow all of its parent's.
                GenerateFunctionCodeRecursively(CompiledCode);
            }
            else
            {
                AddError(CompiledCode.SourcePos, TParseError.SEVERITY_ERROR, "Main function not found");
            }
        }

        /// <summary>
        /// Prunes in place. Within a kept class, instance variables, subclasses and methods with
        /// UseCount 0 are removed, and the rest are recursed into; the recursion only does work for
        /// items that are TClassDef.
        /// </summary>
        private void RemoveUnusedSubItems(Object item)
        {
            if (item is TClassDef)
            {
                TClassDef classVar = (TClassDef)item;
                // An unused class is left as it is; the parent that lists it is what removes it.
                if (classVar.UseCount == 0)
                    return;

                int i;
                for (i = 0; i < classVar.InstanceVar.Count; i++)
                {
                    if (classVar.InstanceVar[i].UseCount == 0)
                    {
                        // i-- steps back so the item that slid into slot i is checked next. With
                        // counts 0, 0, 3, both zeros are removed and the third item is still
                        // visited at index 0.
                        classVar.InstanceVar.RemoveAt(i--);
                    }
                    else
                    {
                        RemoveUnusedSubItems(classVar.InstanceVar[i]);
                    }
                }

                for (i = 0; i < classVar.SubClassList.Count; i++)
                {
                    if (classVar.SubClassList[i].UseCount == 0)
                    {
                        classVar.SubClassList.RemoveAt(i--);
                    }
                    else
                    {
                        RemoveUnusedSubItems(classVar.SubClassList[i]);
                    }
                }

                for (i = 0; i < classVar.MethodList.Count; i++)
                {
                    if (classVar.MethodList[i].UseCount == 0)
                    {
                        classVar.MethodList.RemoveAt(i--);
                    }
                    else
                    {
                        RemoveUnusedSubItems(classVar.MethodList[i]);
                    }
                }
            }

            return;
        }

        /// <summary>
        /// A ByteSize of zero or more marks the type as already sized, so each type is computed
        /// once and later calls return at once.
        /// </summary>
        private void CalcSize(TVarType vt, TSourcePos sp)
        {
            if (vt.ByteSize >= 0)
                return;

            // Pointers and addresses take the pointer size, 4, whatever they point to; the
            // pointed-to class is neither sized nor counted here.
            if (vt.DeclaredAsAddress || vt.DeclaredAsPointer)
            {
                vt.ByteSize = TDVMCompiler.StdClass_Pointer.ByteSize;
            }
            else if ((vt.TypePtr == TDVMCompiler.StdClass_String) ||
                ("String" == vt.TypeName))
            {
                // A string, recognised either by its link or by its type name, takes the 3-byte
                // header plus its declared length. When no length was given (StringSize -1) it
                // takes 200 characters, so a length of 20 gives 23 bytes and none gives 203.
                if (vt.StringSize == -1)
                {
                    vt.ByteSize = TDVMCompiler.StdClass_String.ByteSize + 200;
                }
                else
                {
                    vt.ByteSize = TDVMCompiler.StdClass_String.ByteSize + vt.StringSize;
                }
            }
            else
            {
                // Sizing the named class also raises its UseCount, which keeps classes used only
                // as variable types from being pruned.
                CalcSize(vt.TypePtr);
                vt.ByteSize = vt.TypePtr.ByteSize;
            }

            // Each dimension multiplies the element size, so a 2-byte short declared [3][4]
            // becomes 2 × 3 × 4 = 24. A dimension that is not an Int32 constant only adds an error
            // and leaves the size as multiplied so far.
            if (vt.DimensionsSize != null)
            {
                int i;
                for (i = 0; i < vt.DimensionsSize.Count; i++)
                {
                    if (vt.DimensionsSize[i] is TCompiledConstExpr)
                    {
                        if (((TCompiledConstExpr)vt.DimensionsSize[i]).val is Int32)
                        {
                            vt.ByteSize *= ((int)(((TCompiledConstExpr)vt.DimensionsSize[i]).val));
                        }
                        else
                        {
                            AddError(sp, TParseError.SEVERITY_ERROR, "Integer constant expected as array index");
                        }
                    }
                    else
                    {
                        AddError(sp, TParseError.SEVERITY_ERROR, "Unknown array size");
                    }
                }
            }
        }

        private void CalcSize(TClassDef cd)
        {
            // The count rises on every call, including calls that return early below, so each
            // reference to the class counts as a use.
            cd.UseCount = cd.UseCount + 1;

            if (cd.ByteSize >= 0)
                return;

            int BitPos = 0;
            int ByteCount = 0;

            // A derived class's fields follow the base's. Byte offsets start at the base's size,
            // and bit placement continues from the base's NextFreeBitAddr.
            if (cd.BaseClassPtr != null)
            {
                CalcSize(cd.BaseClassPtr);
                ByteCount = cd.BaseClassPtr.ByteSize;
                BitPos = cd.BaseClassPtr.NextFreeBitAddr;
            }

            int i;
            for (i = 0; i < cd.InstanceVar.Count; i++)
            {
                TVarDecl vd = cd.InstanceVar[i];
                CalcSize(vd.VarType, vd.SourcePos);

                if (vd.VarType.TypePtr == TDVMCompiler.StdClass_bit)
                {
                    // Opens a new byte for bits. BitPos is an absolute bit address, so with 3
                    // bytes before them the bits start at 24.
                    if (BitPos == 0)
                    {
                        BitPos = ByteCount * 8;
                        ByteCount = ByteCount + 1;
                    }
                    // Bits keep filling the open byte even when byte fields are placed in between.
                    // With 3 bytes before them, bit a takes 24 and opens byte 3, a long then goes
                    // at offset 4, and a later bit takes 25 in byte 3. After the eighth bit,
                    // BitPos is a multiple of 8 and resets to 0, so the next bit opens a new byte.
                    vd.AddressBit = BitPos;
                    BitPos = BitPos + 1;
                    if (BitPos % 8 == 0)
                        BitPos = 0;
                }
                else
                {
                    // Other fields are placed back to back, with no alignment padding.
                    vd.Address = ByteCount;
                    ByteCount = ByteCount + vd.VarType.ByteSize;
                }
            }
            cd.ByteSize = ByteCount;
        }

        /// <summary>
        /// Lays out the return value first, then the parameters and the locals at increasing offsets
        /// after it. For example, a short return and a long parameter put the parameter at offset 2.
        /// </summary>
        private void CalcSize(TFunctionDef fd)
        {
            fd.UseCount = fd.UseCount + 1;

            // A function is laid out once; the return type's size doubles as the done marker. The
            // count above rises before this check, so each call still counts as a use.
            if ((fd.ReturnType != null) && (fd.ReturnType.ByteSize >= 0))
                return;

            int ByteCount = 0;
            if (fd.ReturnType != null)
            {
                CalcSize(fd.ReturnType, fd.SourcePos);
                ByteCount = fd.ReturnType.ByteSize;
            }

            int i;
            for (i = 0; i < fd.Params.Count; i++)
            {
                TVarDecl vd = fd.Params[i];
                CalcSize(vd.VarType, vd.SourcePos);
                // A bit parameter is reported but still placed with its type's byte size of 0, so
                // it shares its offset with the next parameter.
                if (vd.VarType.TypePtr == TDVMCompiler.StdClass_bit)
                {
                    AddError(vd.SourcePos, TParseError.SEVERITY_ERROR, "bit parameters not supported");
                    vd.Address = ByteCount;
                    ByteCount = ByteCount + vd.VarType.ByteSize;
                }
                else
                {
                    vd.Address = ByteCount;
                    ByteCount = ByteCount + vd.VarType.ByteSize;
                }
            }

            // Saves the caller's running offset because sizing this body can size another
            // function, which reuses FrameByteCount for its own frame. Without the restore, the
            // caller's later locals would continue from the callee's offsets.
            int OldFrameByteCount = FrameByteCount;
            FrameByteCount = ByteCount;
            CalcSize(fd.Code);
            FrameByteCount = OldFrameByteCount;
        }

        /// <summary>
        /// Walks a code tree, sizing and placing local declarations, sizing anything referenced,
        /// and counting uses of variables and functions.
        /// </summary>
        private void CalcSize(TToken tk)
        {
            if (tk == null)
                return;

            if (tk is TExprVarDecl)
            {
                List<TVarDecl> vl = ((TExprVarDecl)tk).vars;
                int i;
                for (i = 0; i < vl.Count; i++)
                {
                    CalcSize(vl[i].VarType, vl[i].SourcePos);
                    // Offsets keep growing across the whole function, so a local in a later block
                    // never reuses an earlier block's space. With 6 bytes of return value and
                    // parameters, a short and then a long land at 6 and 8, leaving 12 as the next
                    // free offset.
                    vl[i].Address = FrameByteCount;
                    FrameByteCount = FrameByteCount + vl[i].VarType.ByteSize;
                }
            }
            else if (tk.TypeObjPtr is TVarDecl)
            {
                TVarDecl vd = (TVarDecl)tk.TypeObjPtr;
                CalcSize(vd.VarType, vd.SourcePos);
                vd.UseCount = vd.UseCount + 1;
            }
            else if (tk.TypeObjPtr is TFunctionDef)
            {
                TFunctionDef fd = (TFunctionDef)tk.TypeObjPtr;
                CalcSize(fd);
                fd.UseCount = fd.UseCount + 1;
            }

            if (tk.SubTokens != null)
            {
                int i;
                for (i = 0; i < tk.SubTokens.Count; i++)
                    CalcSize(tk.SubTokens[i]);
            }
        }

        private void AddAsm(VMOpCodes OpCode, int Param1, int Param2, int Param3, int Param4, String Description)
        {
            TVMAsmInstruction nextInstruction = new TVMAsmInstruction();
            nextInstruction.OpCode = OpCode;
            nextInstruction.Param1 = Param1;
            nextInstruction.Param2 = Param2;
            nextInstruction.Param3 = Param3;
            nextInstruction.Param4 = Param4;
            nextInstruction.Description = Description;
            Assembly.Add(nextInstruction);
        }

        public void AddError(TSourcePos sp, int severity, String msg)
        {
            Errors.Add(new TParseError(sp.SourceFile, sp.SourceLine, sp.SourceColumn, severity, msg));
        }

        /// <summary>
        /// Runs after pruning, so only globals left in the root's InstanceVar get a push. A bit
        /// global pushes 0 bytes.
        /// </summary>
        public void GenerateCodeForVarList(TClassDef cd)
        {
            int i;
            for (i = 0; i < cd.InstanceVar.Count; i++)
            {
                GenerateOutputForVar(cd.InstanceVar[i].VarType);
            }
        }

        /// <summary>
        /// Param1 carries the byte size that CalcSize computed for the variable.
        /// </summary>
        public void GenerateOutputForVar(TVarType vt)
        {
            AddAsm(VMOpCodes.NVM_PUSH, vt.ByteSize, 0, 0, 0, "var :" + TDVMCompiler.GetFullPath(vt.TypePtr));
        }

        public void GenerateFunctionCodeRecursively(TClassDef cd)
        {
            int i;
            for (i = 0; i < cd.MethodList.Count; i++)
            {
                GenerateFunctionCode(cd.MethodList[i]);
            }

            for (i = 0; i < cd.SubClassList.Count; i++)
            {
                GenerateFunctionCodeRecursively(cd.SubClassList[i]);
            }
        }

        /// <summary>
        /// Each function starts with an NVM_MDEF marker carrying its full path, followed by the
        /// instructions for its body.
        /// </summary>
        public void GenerateFunctionCode(TFunctionDef fd)
        {
            AddAsm(VMOpCodes.NVM_MDEF, 0, 0, 0, 0, TDVMCompiler.GetFullPath(fd));
            GenerateInstructionCode(fd.Code);
        }

        private void GenerateInstructionCode(TToken tk)
        {
            if (tk == null)
                return;

            // A declaration pushes space for each of its variables and stops there; its subtokens
            // are not visited.
            if (tk is TExprVarDecl)
            {
                List<TVarDecl> vl = ((TExprVarDecl)tk).vars;
                int i;
                for (i = 0; i < vl.Count; i++)
                {
                    GenerateOutputForVar(vl[i].VarType);
                }
                return;
            }
            else if (tk.TypeObjPtr is TVarDecl)
            {
                // A variable reference pushes the offset CalcSize assigned to it, and its
                // subtokens are not visited.
                TVarDecl vd = (TVarDecl)tk.TypeObjPtr;
                AddAsm(VMOpCodes.NVM_PUSHR, vd.Address, 0, 0, 0, TDVMCompiler.GetFullPath(vd));
                return;
            }
            else if (tk.TypeObjPtr is TFunctionDef)
            {
                // A call emits its argument tokens first, left to right, and then NVM_METH with
                // the function's RomAddress.
                TFunctionDef fd = (TFunctionDef)tk.TypeObjPtr;
                int i;
                for (i = 0; i < tk.SubTokens.Count; i++)
                {
                    GenerateInstructionCode(tk.SubTokens[i]);
                }
                AddAsm(VMOpCodes.NVM_METH, fd.RomAddress, 0, 0, 0, "jsr " + TDVMCompiler.GetFullPath(fd));
                return;
            }
            else if (tk.SubTokens != null)
            {
                int i;
                for (i = 0; i < tk.SubTokens.Count; i++)
                    GenerateInstructionCode(tk.SubTokens[i]);
            }
        }
    }
}
