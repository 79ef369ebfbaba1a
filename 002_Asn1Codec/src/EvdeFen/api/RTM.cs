/*
 * Holds one relationship entry read from an RYQ reader, in one of two shapes chosen by the
 * constructor's Kind. Kind 2 reads Type, Partner, Nullable, ContainsTarget, an optional OnDelete
 * action and a numbered list of referential constraints; any other Kind reads only Relationship,
 * FromRole and ToRole. Every field gets a default before reading, so getters for attributes that
 * are not read return "", 0, true or false rather than null. The constraint list is read through a
 * cursor (hlw): callers set the index and then call GetCurrentProperty or
 * GetCurrentReferencedProperty.
 */
using kwo170n;
using System;
using System.Collections;
using System.Data.Odbc;

namespace evdefen.api{
	sealed internal class RTM : RTH
	{
		private string toRole;
		private string container;
		private string partner;
		private ObjectVector constraints;
		private RXH.ajl values;
		
		/// <summary>
		/// Defaults match the reading constructor: strings "", numeric codes 0, nullable true and
		/// contains-target false.
		/// </summary>
		public RTM()
		{
			this.values = new RXH.ajl();
			this.a = "";
			base.m = "";
			this.values.T = "";
			base.X = "";
			this.q = 0;
			this.values.N = "";
			this.O = 0;
			this.toRole = "";
			this.values.H = "";
			base.y = "";
			this.V = 0;
			this.container = "";
			this.values.p = "";
			this.partner = "";
			this.constraints = new ObjectVector();
			this.hlw = 0;
			base.x = true;
			this.hlx = false;
		}		
		
		public string GetFromRole()
		{
			object v3 = (string)base.m;
			return v3 as string;
		}
		
		public string GetKey()
		{
			object v1 = (string)this.values.T;
			return v1 as string;
		}
		
		public void SetKey(string value)
		{
			this.values.T = value;
		}
		
		public string GetSourceEntity()
		{
			object v3 = (string)base.X;
			return v3 as string;
		}
		
		public void SetSourceEntity(string value)
		{
			base.X = value;
		}
		
		public int GetSourceCardinality()
		{
			int rtn = this.q;
			return rtn;
		}
		
		public void SetSourceCardinality(int value)
		{
			this.q = value;
		}
		
		public string GetEntitySet()
		{
			object v1 = (string)this.values.N;
			return (string)v1;
		}
		
		public void SetEntitySet(string value)
		{
			this.values.N = value;
		}
		
		public int GetOnDelete()
		{
			int rtn = this.O;
			return rtn;
		}
		
		public void SetOnDelete(int value)
		{
			this.O = value;
		}
		
		/// <summary>
		/// Differs from GetRelationship, which returns the raw Relationship text; this one passes
		/// it through J first.
		/// </summary>
		public string GetRelationshipName()
		{
			object v1 = (string)J(this.a);
			return (string)v1;
		}
		
		public string GetToRole()
		{
			object v3 = (string)this.toRole;
			return (string)v3;
		}
		
		public string GetAssociationSet()
		{
			object v1 = (string)this.values.H;
			return (string)v1;
		}
		
		public void SetAssociationSet(string value)
		{
			this.values.H = value;
		}
		
		public string GetTargetEntity()
		{
			object v1 = (string)base.y;
			return (string)v1;
		}
		
		public void SetTargetEntity(string value)
		{
			base.y = value;
		}
		
		public int GetTargetCardinality()
		{
			int rtn = this.V;
			return rtn;
		}
		
		public void SetTargetCardinality(int value)
		{
			this.V = value;
		}
		
		public string GetContainer()
		{
			object v1 = this.container;
			return (string)v1;
		}
		
		public void SetContainer(string value)
		{
			this.container = value;
		}
		
		public bool GetContainsTarget()
		{
			bool rtn = this.hlx;
			return rtn;
		}

		public bool GetIsNullable()
		{
			bool rtn = base.x;
			return rtn;
		}
		
		public string GetPartner()
		{
			object v1 = (string)this.partner;
			return (string)v1;
		}
		
		/// <summary>
		/// Upper bound for the cursor: with 2 constraints, indices 0 and 1 return values and index
		/// 2 returns "".
		/// </summary>
		public int GetConstraintCount()
		{
			int rtn = this.constraints.v();
			return rtn;
		}
		
		/// <summary>
		/// Cursor shared by both GetCurrent getters; it is never advanced here, so the caller steps
		/// it with SetConstraintIndex.
		/// </summary>
		public int GetConstraintIndex()
		{
			int rtn = this.hlw;
			return rtn;
		}
		
		public void SetConstraintIndex(int value)
		{
			this.hlw = value;
		}
		
		public string GetCurrentProperty()
		{
			object rtn;
			// An index at or past the count yields "" rather than failing, which lets callers loop
			// until an empty name comes back.
			if(this.hlw >= this.constraints.v())
			{
				rtn = "";
			}
			else
			{
				RTC v4 = (RTC)this.constraints.r(this.hlw);
				rtn = v4.GetProperty();
			}
			return rtn as string;
		}
		
		public string GetCurrentReferencedProperty()
		{
			RdE v4;
			object v3;
			if(this.hlw >= this.constraints.v())
			{
				v3 = "";
			}
			else
			{
				v4 = (RTC)this.constraints.r(this.hlw);
				v3 = ((RTC)v4).GetReferencedProperty();
			}
			return v3 as string;
		}
		
		public string GetTypeName()
		{
			object v1 = (string)this.values.p;
			return (string)v1;
		}
	
		/// <summary>
		/// Fields are reset to the same defaults as the parameterless constructor before the
		/// Kind-specific reads, so only what is read overrides them.
		/// </summary>
		public RTM(string Key, RYQ rdr, int Kind) : base(Key, rdr, Kind)
		{
			this.values = new RXH.ajl();
			this.a = "";
			base.m = "";
			this.values.T = "";
			base.X = "";
			this.q = 0;
			this.values.N = "";
			this.O = 0;
			this.toRole = "";
			this.values.H = "";
			base.y = "";
			this.V = 0;
			this.container = "";
			this.values.p = "";
			this.partner = "";
			this.constraints = new ObjectVector();
			this.hlw = 0;
			base.x = true;
			this.hlx = false;
	
			// Kind 2 takes the attribute-rich shape; every other Kind value falls through to the
			// role-based shape.
			if(Kind == 2)
			{
				this.values.p = rdr.Z("Type");
				this.partner = rdr.Z("Partner");
				// Nullable defaults to true and becomes false only when the Nullable check against
				// "false" holds; ContainsTarget works the other way round, true only on a "true"
				// match.
				base.x = !StringEqualsProxy.Q<string, string>(rdr.Z("Nullable"), "false", 401, 427);
				this.hlx = StringEqualsProxy.Q<string, string>(rdr.Z("ContainsTarget"), "true", 339, 361);
				
				// OnDelete codes: "Cascade" gives 1, "SetNull" 2, "SetDefault" 3, and any other
				// Action, including an empty one, gives 0.
				if(rdr.DI("OnDelete"))
				{
					string action = rdr.Z("Action");
					
					if(RTL.y(action, "Cascade"))
					{
						this.O = 1;
					}
					else if(RTL.y(action, "SetNull"))
					{
						this.O = 2;
					}
					else if(RTL.y(action, "SetDefault"))
					{
						this.O = 3;
					}
					else
					{
						this.O = 0;
					}
					
					// The same ".." call follows each successful DI check, both here and in the
					// constraint loop, so the two stay paired.
					rdr.XX("..");
				}
				
				RXH.a<ArrayList>(this.constraints, 1008, 908);
				
				// The counter starts at 1 and is post-incremented inside the condition, so the
				// tests use indices 1, 2, 3, … until one fails.
				int v3 = 1;
				
				while(rdr.DI(StringConcatProxy.K<object, object, object>("ReferentialConstraint[", (object)v3++, "]", '\u0275', 549)))
				{
					RTC v4 = new RTC(rdr.Z("Property"), rdr.Z("ReferencedProperty"));
					ListAddProxy.R<object, ArrayList>(this.constraints, v4, 610, 513);
					
					rdr.XX("..");
				}
			}
			else
			{
				// These three are set only in the non-2 shape, so for Kind 2 GetRelationship,
				// GetFromRole and GetToRole return "".
				this.a = rdr.Z("Relationship");
				base.m = rdr.Z("FromRole");
				this.toRole = rdr.Z("ToRole");
			}
		}
		
		public string GetRelationship()
		{
			object v3 = (string)this.a;
			return (string)v3;
		}
		
		/// <summary>
		/// MemberwiseClone is shallow, so reference-type fields such as the constraint list are
		/// shared between the clone and the original.
		/// </summary>
		public override Object Clone()
		{
			object rtn = this.MemberwiseClone();
			return rtn;
		}
		
	}
}
