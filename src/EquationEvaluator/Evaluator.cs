/*
 * Evaluates an arithmetic expression string to a double by reading it left to right with a single
 * character index, pc, passed by ref through every method so each step resumes where the previous
 * one stopped. ParseExpr reads operands through ParseUnary and ParsePrimary. Those in turn handle
 * numbers, named constants and functions, and bracketed sub-expressions, which call ParseExpr
 * again. As binary operators arrive, ParseExpr arranges operands and operators on a stack in
 * postfix order by precedence, applying powers and roots at once, then evaluates that postfix
 * sequence at the end. Every error surfaces as an ApplicationException carrying the index where
 * reading stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EquationEvaluator
{
	/// <summary>
	/// Holds no instance state, since all fields are constants and parsing state lives only in the
	/// pc and value arguments, so one instance can evaluate many expressions in turn.
	/// </summary>
	public class Evaluator
	{
		/// <summary>
		/// ParseExpr stops on any of these characters because none is a binary operator, leaving
		/// them for ParsePrimary and ParseParamList to consume.
		/// </summary>
		private const char LP = '(';
		private const char RP = ')';
		private const char COM = ',';

		private const string PI = "pi";
		private const string E = "e";

		/// <summary>
		/// SeeFunc matches these against a lowercased run of letters, so names are case-insensitive
		/// and can only contain letters.
		/// </summary>
		private const string NEG = "neg";
		private const string SIN = "sin";
		private const string COS = "cos";
		private const string TAN = "tan";
		private const string SINH = "sinh";
		private const string COSH = "cosh";
		private const string TANH = "tanh";
		private const string ASIN = "asin";
		private const string ACOS = "acos";
		private const string ATAN = "atan";
		private const string SQR = "sqr";
		private const string SQRT = "sqrt";
		private const string LN = "ln";
		private const string LOG = "log";
		private const string LOGT = "logt";
		private const string ABS = "abs";
		private const string LOGN = "logn";
		private const string POW = "pow";
		private const string RND = "rnd";
		private const string MIN = "min";
		private const string MAX = "max";

		/// <summary>
		/// NROOT takes the radicand on its left and the root index on its right; MINUS also serves
		/// as unary negation in ParseUnary.
		/// </summary>
		private const char NROOT = 'ⁿ';
		private const char POWN = '^';

		private const char PLUS = '+';
		private const char MINUS = '-';
		private const char MULT = '*';
		private const char DIV = '/';

		public Evaluator ()
		{
		}

        /// <summary>
        /// Main function to evaluate an equation.
        /// </summary>
        public double Evaluate(string sExpression)
        {
            // ParseExpr stops at the first character that is not a binary operator, so pc may end
            // before the string does and the value read up to that point is returned. An empty or
            // all-space string throws at position 0, because ParsePrimary finds nothing to read.
            double ret = 0d;
            int pc = 0;

            ParseExpr(sExpression, ref pc, ref ret);

            return ret;
        }

		/// <summary>
		/// Both Except overloads always throw, so code after a call is not reached; pc is the
		/// zero-based index where reading stopped.
		/// </summary>
		private void Except(int pc)
		{
			throw new ApplicationException("Error at position " + pc.ToString());
		}

		private void Except(string sMsg, int pc)
		{
			throw new ApplicationException("Error at position " + pc.ToString() + ". " + sMsg);
		}

        /// <summary>
        /// Skips only space characters, moving pc past them for good, and reports whether any
        /// character remains. Every See method calls it first, so tokens may be separated by
        /// spaces.
        /// </summary>
        private bool WHITE(string s, ref int pc)
		{
			while (pc < s.Length && s[pc] == ' ')
			{
				pc++;
			}
			if (pc >= s.Length)
			{
				return false;
			}
			return true;
		}

        /// <summary>
        /// Reads the longest run of letters at pc. If it names a constant or function, pc ends
        /// after the whole call and fNum holds the value. On an unknown name it returns false with
        /// pc still at the start of the word, so ParsePrimary goes on to try a bracket and then
        /// throws. Because letters are read greedily, 'sinpi' is one unknown name, and 'sin pi' or
        /// 'sin(pi)' must be written instead.
        /// </summary>
        private bool SeeFunc(string s, ref int pc, ref double fNum)
        {
            if (!WHITE(s, ref pc))
            {
                return false;
            }

            if (char.IsLetter(s[pc]))
            {
                int s0 = pc;
                int s1 = pc;
                while(s1<s.Length && (char.IsLetter(s[s1])))
                {
                    s1++;
                }
                int iLen = s1-s0;

                string sFunc = s.Substring(s0, iLen);

                if (sFunc == null || sFunc == string.Empty)
                {
                    return false;
                }

                double dTemp1 = 0d;
                List<object> Parms = new List<object>();
                bool bRet = true;
                // One-argument functions take their argument from ParsePrimary, which reads a
                // single number, constant, function call or bracket: 'sin 2+1' is sin(2)+1, while
                // 'sin(2+1)' is sin(3).
                switch (sFunc.ToLower())
                {
                    case PI:
                        // Special case - constants
                        pc = s1;
                        fNum = System.Math.PI;
                        break;

                    case E:
                        // Special case - constants
                        pc = s1;
                        fNum = System.Math.E;
                        break;

                    case NEG:
                        // Special case - Negative number
                        pc = s1;
                        // neg applies to one primary only: in 'neg 2^2' it reads -2, and ParseExpr
                        // then squares that, giving 4.
                        ParsePrimary(s, ref pc, ref dTemp1);
                        fNum = -1d * dTemp1;
                        break;

                    // Trigonometric functions take and return radians, as System.Math does.
                    case SIN:
                        pc = s1;
                        ParsePrimary(s, ref pc, ref dTemp1);
                        fNum = System.Math.Sin(dTemp1);
                        break;

                    case COS:
                        pc = s1;
                        ParsePrimary(s, ref pc, ref dTemp1);
                        fNum = System.Math.Cos(dTemp1);
                        break;

                    case TAN:
                        pc = s1;
                        ParsePrimary(s, ref pc, ref dTemp1);
                        fNum = System.Math.Tan(dTemp1);
                        break;

                    case ASIN:
                        pc = s1;
                        ParsePrimary(s, ref pc, ref dTemp1);
                        fNum = System.Math.Asin(dTemp1);
                        break;

                    case ACOS:
                        pc = s1;
                        ParsePrimary(s, ref pc, ref dTemp1);
                        fNum = System.Math.Acos(dTemp1);
                        break;

                    case ATAN:
                        pc = s1;
                        ParsePrimary(s, ref pc, ref dTemp1);
                        fNum = System.Math.Atan(dTemp1);
                        break;

                    case SQRT:
                        pc = s1;
                        ParsePrimary(s, ref pc, ref dTemp1);
                        fNum = System.Math.Sqrt(dTemp1);
                        break;

                    case SQR:
                        pc = s1;
                        ParsePrimary(s, ref pc, ref dTemp1);
                        fNum = dTemp1 * dTemp1;
                        break;

                    case ABS:
                        pc = s1;
                        ParsePrimary(s, ref pc, ref dTemp1);
                        fNum = System.Math.Abs(dTemp1);
                        break;

                    // log and ln both give the natural logarithm; logt gives base 10.
                    case LOG:
                    case LN:
                        pc = s1;
                        ParsePrimary(s, ref pc, ref dTemp1);
                        fNum = System.Math.Log(dTemp1);
                        break;

                    case LOGT:
                        pc = s1;
                        ParsePrimary(s, ref pc, ref dTemp1);
                        fNum = System.Math.Log10(dTemp1);
                        break;

                    case MAX:
                        pc = s1;
                        ParseParamList(s, ref pc, ref Parms);
                        CheckNumParams(2, Parms.Count, pc);
                        fNum = System.Math.Max(Convert.ToDouble(Parms[0]), Convert.ToDouble(Parms[1]));
                        break;

                    case MIN:
                        pc = s1;
                        ParseParamList(s, ref pc, ref Parms);
                        CheckNumParams(2, Parms.Count, pc);
                        fNum = System.Math.Min(Convert.ToDouble(Parms[0]), Convert.ToDouble(Parms[1]));
                        break;

                    // logn(x, b) is the logarithm of x in base b, following the argument order of
                    // Math.Log(value, newBase): logn(8, 2) gives 3.
                    case LOGN:
                        pc = s1;
                        ParseParamList(s, ref pc, ref Parms);
                        CheckNumParams(2, Parms.Count, pc);
                        fNum = System.Math.Log(Convert.ToDouble(Parms[0]), Convert.ToDouble(Parms[1]));
                        break;

                    case POW:
                        pc = s1;
                        ParseParamList(s, ref pc, ref Parms);
                        CheckNumParams(2, Parms.Count, pc);
                        fNum = System.Math.Pow(Convert.ToDouble(Parms[0]), Convert.ToDouble(Parms[1]));
                        break;

                    // rnd(x, d) rounds x to d decimal places. Convert.ToInt32 rounds a fractional
                    // d to the nearest integer, and Math.Round rounds midpoints to even, so
                    // rnd(2.5, 0) gives 2. Math.Round throws ArgumentOutOfRangeException when d is
                    // outside 0 to 15.
                    case RND:
                        pc = s1;
                        ParseParamList(s, ref pc, ref Parms);
                        CheckNumParams(2, Parms.Count, pc);
                        fNum = System.Math.Round(Convert.ToDouble(Parms[0]), Convert.ToInt32(Parms[1]));
                        break;

                    default:
                        bRet = false;
                        break;
                }

                return bRet;
            }

            return false;
        }

        /// <summary>
        /// Throws unless exactly nAllowed values were read; pos reported is the index just after
        /// the parameter list.
        /// </summary>
        private void CheckNumParams(int nAllowed, int nActual, int pos)
        {
            if (nActual != nAllowed)
            {
                Except("Incorrect number of parameters.", pos);
            }
        }

        private bool SeeNum(string s, ref int pc, ref double fNum)
		{
			if (!WHITE(s, ref pc))
			{
				return false;
			}

            if (!char.IsDigit(s[pc]))
            {
                if (!(s[pc]=='.' && pc < s.Length-1 && char.IsDigit(s[pc+1])))
                {
                    return false;
                }
            }

			int s0=pc;
			while (pc < s.Length && char.IsDigit(s[pc]))
			{
				pc++;
			}
			// A trailing point with no digits after it, as in '5.', is taken as part of the
			// number.
			if (pc < s.Length && s[pc]=='.')
			{
				// Number with a decimal
				pc++;
				while (pc < s.Length && char.IsDigit(s[pc]))
				{
					pc++;
				}
			}

			int iLen = pc-s0;
			fNum = Convert.ToDouble(s.Substring(s0, iLen), System.Globalization.CultureInfo.InvariantCulture);

			return true; // Got a number
		}

        /// <summary>
        /// Consumes c only on a match; otherwise pc stays at the next non-space character, so
        /// callers can try several characters in turn, as ParseExpr does with each operator.
        /// </summary>
        private bool SeeChar(string s, ref int pc, char c)
		{
			if (!WHITE(s, ref pc))
			{
				return false;
			}

			if (s[pc]!=c)
			{
				return false;
			}

			// Advance past
			pc++;
			return true;
		}

        /// <summary>
        /// Reads '(' expression { ',' expression } ')' into parms in order. Each ParseExpr stops at
        /// the comma or bracket, which this loop then consumes, and any other stopping character
        /// throws at its index. Worked: 'max(1, 2)' adds 1 on the comma, breaks on ')' and adds 2
        /// after the loop, giving two items. If no '(' follows, nothing is read and parms is left
        /// as it was.
        /// </summary>
        private void ParseParamList(string s, ref int pc, ref List<object> parms)
        {
            if (SeeChar(s, ref pc, LP))
            {
                double dTemp1 = 0d;
                while (true)
                {
                    ParseExpr(s, ref pc, ref dTemp1);
                    if (SeeChar(s, ref pc, COM))
                    {
                        parms.Add(dTemp1);
                    }
                    else
                    {
                        if (SeeChar(s, ref pc, RP))
                        {
                            break;
                        }

                        Except(pc);
                    }
                }
                // The last expression has no trailing comma, so it is added here, after the
                // closing bracket.
                parms.Add(dTemp1);
            }
        }

        /// <summary>
        /// Tries, in order, a number, a named constant or function, and a bracketed expression. The
        /// bracket case calls ParseExpr recursively and requires the matching ')'; anything else
        /// throws at pc.
        /// </summary>
        private void ParsePrimary(string s, ref int pc, ref double fNum)
		{
			// Hit a number
			if (SeeNum(s, ref pc, ref fNum))
			{
                // Do nothing
				return;
			}

            if (SeeFunc(s, ref pc, ref fNum))
            {
                // Do nothing
                return;
            }

			if (SeeChar(s, ref pc, LP))
			{
				ParseExpr(s, ref pc, ref fNum);

				// Expect a right paren
				if (!SeeChar(s, ref pc, RP))
				{
					Except(pc);
				}
			}
			else
			{
				Except(pc);
			}
		}

        /// <summary>
        /// Handles any number of leading minus signs by recursion, so '--3' is 3 and '---3' is -3.
        /// </summary>
        private void ParseUnary(string s, ref int pc, ref double fNum)
		{
			if (SeeChar(s, ref pc, MINUS))
			{
				ParseUnary(s, ref pc, ref fNum);
				fNum = -fNum;
			}
			else
			{
				ParsePrimary(s, ref pc, ref fNum);
			}
		}

        /// <summary>
        /// 
        /// Top down parsing, but bottom up execution to get the precedence correct.
        /// 
        /// // A = A OP T | T
        /// // T = T OP F | F
        /// // F = Num | (E)
        /// 
        /// // Rewrite to avoid left recursion
        /// // A = TA'
        /// // A' = + T | - T  --> NOTE: Add these in ascending order
        /// // T = FT'
        /// // T' = * F | / F | ^ F | )' F | ''
        /// // F = Num | (E)
        /// 
        /// // Note that unary negation is allowed in addition to the minus sign.  This also
        /// // provides for double negation - which is allowed, but as a separate unary negation
        /// // under negation.
        /// 
        /// A --> FT' ==> Start with the highest precedence and add ops in ascending order
        /// </summary>
        private void ParseExpr(string s, ref int pc, ref double fNum)
		{
            // stackNums holds the expression, bottom to top, in postfix order: each operator
            // follows its right operand, and the most recent operand is always the topmost Num,
            // with only operators above it. stackOps is scratch space that briefly holds operators
            // lifted off the top during parsing, and becomes the operand stack in the final pass.
            Stack<Element> stackNums = new Stack<Element>();
            Stack<Element> stackOps = new Stack<Element>();
            double dLeft = 0d;
            double dRight = 0d;
            double dTemp = 0d;

            // Parse the first number
            ParseUnary(s, ref pc, ref dLeft);
            // The first operand starts the postfix sequence; ParseUnary throws if none is present.
            Element eNum = new Element { ElementType=Element.ElementTypes.Num, oItem=dLeft };
            stackNums.Push(eNum);

            // Each pass consumes one binary operator and its right operand. The loop ends at the
            // first character that is not an operator, leaving it, such as ')' or ',', for the
            // caller.
            while(true)
            {
                // Roots and powers are applied at once to the most recent operand, found by
                // lifting the pending operators above it. The result replaces that operand and the
                // operators go back in their old order. Worked: '2*3^2' holds [2,3,*]; the * is
                // lifted, 3^2 gives 9 and the * returns, giving [2,9,*] = 18.
                if (SeeChar(s, ref pc,NROOT))
                {
                    ParseUnary(s, ref pc, ref dRight);
                    while (stackNums.Peek().ElementType==Element.ElementTypes.OP)
                    {
                        Element eTemp1 = stackNums.Pop();
                        stackOps.Push(eTemp1);
                    }

                    Element eTemp2 = stackNums.Pop();
                    dLeft = Convert.ToDouble(eTemp2.oItem);
                    // A zero root index yields 1 instead of raising to the power 1/0; otherwise
                    // 'aⁿb' is a to the power 1/b, so '8ⁿ3' gives 2.
                    if (dRight == 0)
                    {
                        dTemp = 1d;
                    }
                    else
                    {
                        dTemp = System.Math.Pow(dLeft, 1 / dRight);
                    }
                    eTemp2 = new Element { ElementType=Element.ElementTypes.Num, oItem=dTemp, Order=eTemp2.Order };
                    stackNums.Push(eTemp2);

                    while (stackOps.Count>0)
                    {
                        Element eTemp1 = stackOps.Pop();
                        stackNums.Push(eTemp1);
                    }
                }
                else if (SeeChar(s, ref pc, POWN))
                {
                    ParseUnary(s, ref pc, ref dRight);
                    while (stackNums.Peek().ElementType==Element.ElementTypes.OP)
                    {
                        Element eTemp1 = stackNums.Pop();
                        stackOps.Push(eTemp1);
                    }

                    Element eTemp2 = stackNums.Pop();
                    dLeft = Convert.ToDouble(eTemp2.oItem);
                    // Math.Pow returns NaN, rather than throwing, for a negative base with a
                    // fractional exponent.
                    dTemp = System.Math.Pow(dLeft, dRight);
                    eTemp2 = new Element { ElementType=Element.ElementTypes.Num, oItem=dTemp, Order=eTemp2.Order };
                    stackNums.Push(eTemp2);

                    while (stackOps.Count>0)
                    {
                        Element eTemp1 = stackOps.Pop();
                        stackNums.Push(eTemp1);
                    }
                }
                else if (SeeChar(s, ref pc, PLUS))
                {
                    // This is the next highest
                    ParseUnary(s, ref pc, ref dRight);
                    // With only the first number on the stack there are no operators to lift, so
                    // the operand and + are pushed directly, matching what the else branch would
                    // produce.
                    if (stackNums.Count==1)
                    {
                        // Only number on the stack, move the OP after it
                        Element eTemp1 = new Element { ElementType=Element.ElementTypes.Num, oItem=dRight };
                        stackNums.Push(eTemp1);
                        Element eTemp2 = new Element { ElementType=Element.ElementTypes.OP, oItem=PLUS, Order=3 };
                        stackNums.Push(eTemp2);
                    }
                    else
                    {
                        // Push all higher orders
                        while (stackNums.Peek().ElementType==Element.ElementTypes.OP && stackNums.Peek().Order>=3)
                        {
                            Element eTemp1 = stackNums.Pop();
                            stackOps.Push(eTemp1);
                        }
                        // Pending + operators (Order 3) were lifted, so the new operand and + go
                        // beneath them. Lower Order binds tighter, so * and / (Order 2) stay where
                        // they are and are applied before this addition. Worked: '1*2+3' becomes
                        // [1,2,*,3,+] = 5.
                        Element eTemp2 = new Element { ElementType=Element.ElementTypes.Num, oItem=dRight };
                        stackNums.Push(eTemp2);
                        eTemp2 = new Element { ElementType=Element.ElementTypes.OP, oItem=PLUS, Order=3 };
                        stackNums.Push(eTemp2);
                        while (stackOps.Count>0)
                        {
                            eTemp2 = stackOps.Pop();
                            stackNums.Push(eTemp2);
                        }
                    }
                }
                else if (SeeChar(s, ref pc, MINUS))
                {
                    // This is the next highest
                    ParseUnary(s, ref pc, ref dRight);
                    // Subtraction is stored as adding the operand marked Order -1, which the
                    // final pass negates after any power or root has been applied to it, so this
                    // branch only pushes +: '5-3' becomes [5,-3,+] = 2 and '5-2^2' is 5+(-4) = 1.
                    // Chains keep their value: '2-3-4' becomes [2,-3,-4,+,+] = -5.
                    if (stackNums.Count==1)
                    {
                        // Only number on the stack, move the OP after it
                        Element eTemp1 = new Element { ElementType=Element.ElementTypes.Num, oItem=dRight, Order=-1 };
                        stackNums.Push(eTemp1);
                        Element eTemp2 = new Element { ElementType=Element.ElementTypes.OP, oItem=PLUS, Order=3 };
                        stackNums.Push(eTemp2);
                    }
                    else
                    {
                        // Push all higher orders
                        while (stackNums.Peek().ElementType==Element.ElementTypes.OP && stackNums.Peek().Order>=3)
                        {
                            Element eTemp1 = stackNums.Pop();
                            stackOps.Push(eTemp1);
                        }
                        Element eTemp2 = new Element { ElementType=Element.ElementTypes.Num, oItem=dRight, Order=-1 };
                        stackNums.Push(eTemp2);
                        eTemp2 = new Element { ElementType=Element.ElementTypes.OP, oItem=PLUS, Order=3 };
                        stackNums.Push(eTemp2);
                        while (stackOps.Count>0)
                        {
                            eTemp2 = stackOps.Pop();
                            stackNums.Push(eTemp2);
                        }
                    }
                }
                else if (SeeChar(s, ref pc, MULT))
                {
                    // This is the highest read so far, so just push it on
                    ParseUnary(s, ref pc, ref dRight);
                    if (stackNums.Count == 1)
                    {
                        // Only number on the stack, move the OP after it
                        Element eTemp1 = new Element { ElementType = Element.ElementTypes.Num, oItem = dRight };
                        stackNums.Push(eTemp1);
                        Element eTemp2 = new Element { ElementType = Element.ElementTypes.OP, oItem = MULT, Order=2 };
                        stackNums.Push(eTemp2);
                    }
                    else
                    {
                        // Push all higher orders
                        while (stackNums.Peek().ElementType == Element.ElementTypes.OP && stackNums.Peek().Order > 2)
                        {
                            Element eTemp1 = stackNums.Pop();
                            stackOps.Push(eTemp1);
                        }
                        // Only trailing + operators (Order 3) are lifted, so the new * applies to
                        // the latest operand before any pending addition, while a pending * or /
                        // stays and is applied first, left to right. Worked: '1+2*3' lifts the +
                        // and ends as [1,2,3,*,+] = 7; '12/2*3' ends as [12,2,/,3,*] = 18.
                        Element eTemp2 = new Element { ElementType = Element.ElementTypes.Num, oItem = dRight };
                        stackNums.Push(eTemp2);
                        eTemp2 = new Element { ElementType = Element.ElementTypes.OP, oItem = MULT, Order=2 };
                        stackNums.Push(eTemp2);
                        while (stackOps.Count > 0)
                        {
                            eTemp2 = stackOps.Pop();
                            stackNums.Push(eTemp2);
                        }
                    }
                }
                else if (SeeChar(s, ref pc, DIV))
                {
                    // This is the highest read so far, so just push it on
                    ParseUnary(s, ref pc, ref dRight);
                    if (stackNums.Count == 1)
                    {
                        // Only number on the stack, move the OP after it
                        Element eTemp1 = new Element { ElementType = Element.ElementTypes.Num, oItem = dRight };
                        stackNums.Push(eTemp1);
                        Element eTemp2 = new Element { ElementType = Element.ElementTypes.OP, oItem = DIV, Order = 2 };
                        stackNums.Push(eTemp2);
                    }
                    else
                    {
                        // Push all higher orders
                        while (stackNums.Peek().ElementType == Element.ElementTypes.OP && stackNums.Peek().Order > 2)
                        {
                            Element eTemp1 = stackNums.Pop();
                            stackOps.Push(eTemp1);
                        }
                        // Division is placed like multiplication; a zero divisor is only detected
                        // in the final evaluation pass.
                        Element eTemp2 = new Element { ElementType = Element.ElementTypes.Num, oItem = dRight };
                        stackNums.Push(eTemp2);
                        eTemp2 = new Element { ElementType = Element.ElementTypes.OP, oItem = DIV, Order = 2 };
                        stackNums.Push(eTemp2);
                        while (stackOps.Count > 0)
                        {
                            eTemp2 = stackOps.Pop();
                            stackNums.Push(eTemp2);
                        }
                    }
                }
                else
                {
                    // Break when no more ops are find
                    break;
                }
            }

            // OK... now we're left with a two stacks.  One stack is written in
            // "reverse polish notation" where each num is followed by an op.
            // So, if the item is an OP, push it on the second stack.  If it's a
            // number, pop the op and the second number, calc, and push the result
            // on the second stack.

            foreach(Element e in stackNums.AsEnumerable().Reverse())
            {
                // Stack enumerates top first, so Reverse yields bottom to top, which is postfix
                // order. stackOps is empty here after the last restore.
                if (e.ElementType == Element.ElementTypes.Num)
                {
                    stackOps.Push(e.Order == -1 ? new Element { ElementType=Element.ElementTypes.Num, oItem=-Convert.ToDouble(e.oItem) } : e);
                }
                else
                {
                    // The right operand was pushed last, so it is popped first, keeping left and
                    // right in place for division.
                    Element eRight = stackOps.Pop();
                    dRight = Convert.ToDouble(eRight.oItem);
                    Element eLeft = stackOps.Pop();
                    dLeft = Convert.ToDouble(eLeft.oItem);
                    char c = Convert.ToChar(e.oItem);
                    switch(c)
                    {
                        case MULT:
                            dTemp = dLeft * dRight;
                            break;
                        case DIV:
                            // The error reports pc, the index after the whole expression, not the
                            // position of the '/'.
                            if (dRight == 0)
                            {
                                Except("Divide by zero", pc);
                            }
                            else
                            {
                                dTemp = dLeft / dRight;
                            }
                            break;
                        case PLUS:
                            dTemp = dLeft + dRight;
                            break;
                        case MINUS:
                            // Just in case minus gets in here...
                            dTemp = dLeft - dRight;
                            break;
                    }
                    Element eTemp = new Element { ElementType=Element.ElementTypes.Num, oItem=dTemp };
                    stackOps.Push(eTemp);
                }
            }

            // A sequence built by the loop above always reduces to exactly one value, which is the
            // result.
            Element eLeft0 = stackOps.Pop();
            dLeft = Convert.ToDouble(eLeft0.oItem);
            fNum = dLeft;
        }
    }
}
