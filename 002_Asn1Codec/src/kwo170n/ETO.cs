/*
 * Supplies SQL type names for one dialect, mostly as fixed strings; pe instead returns the text
 * type given at construction. The boolean capability checks are passed on to the EEi formatter it
 * holds. cc builds an ALTER TABLE rename statement, and each table name in it goes through that
 * formatter's P first. ne returns a new instance built from the same text type and formatter.
 */
using System;
namespace kwo170n
{
	internal sealed class ETO : nij
	{

		private String textType;
        private EEi formatter;
        public ETO(String input_tempvalue, EEi input_dataequality) 
		{
			this.textType = input_tempvalue;
            this.formatter = input_dataequality;
		}


		public override String pe()
		{
			return (String)this.textType;	
		}


		public override String pR()
		{
			return (String)"SMALLINT";	
		}


		public override string pY()
		{
			return ("BIT") as string;	
		}


		public override String pk()
		{
			return (string)"INTEGER";	
		}

		public override string pt()
		{
			return ("BIGINT") as string;	
		}



		public override String pU()
		{
			return ("DOUBLE") as string;	
		}

		protected internal override int pp()
		{
			return (int)31;	
		}


		public override String pq()
		{
			return ("TIME") as string;	
		}

		public override string pG()
		{
			return ("DATE") as string;	
		}


		public override String pd() 
		{
			return (String)"VARCHAR";
		}

		/// <summary>
		/// The unicode flag and size are ignored, so every string column maps to plain VARCHAR with
		/// no length.
		/// </summary>
		public override String ce(bool useUnicode, int size)
		{
			return ("VARCHAR") as string;
		}

		public override bool pj()
		{
			return (bool)this.formatter.K();
		}

		public override bool pb()
		{
			return (bool)this.formatter.m();
		}

		public override bool ps()
		{
			return (bool)this.formatter.f();
		}

		public override bool pV()
		{
			return (bool)this.formatter.C();
		}

		public override bool pz()
		{
			return (bool)this.formatter.S();
		}


		public override EEi nA()
		{
			return this.formatter as EEi;
		    
		}

		public override String cc(String old_tn, String new_tn)
		{
			// The parts are appended in order: ALTER TABLE, P(old_tn), RENAME TO, then P(new_tn).
			EF statement = new EF();
			EEi tableFormatter = this.nA();
			statement.l("ALTER TABLE ");
			statement.l(tableFormatter.P(old_tn));
			statement.l(" RENAME TO ");
			statement.l(tableFormatter.P(new_tn));
			return nXk.Y<object>(statement, 573, 'ɰ') as string;
		}
	
		protected internal override nij ne()
		{
			return new ETO(this.textType, this.formatter);
	    }
    }
}
