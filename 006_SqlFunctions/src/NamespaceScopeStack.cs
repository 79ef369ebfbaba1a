/*
 * Tracks nested namespace scopes as a stack of declaration lists, creating a list only when a
 * scope actually receives a declaration. PushScope just counts a pending level, AddDeclaration
 * turns pending levels into null placeholders plus one real list, and PopScope undoes either kind.
 * FindDeclaration searches from the innermost scope outwards.
 */
using System;
using System.IO.Compression;
using System.Collections.Generic;
using SqlFunctions;

namespace SqlFunctions
{
  internal sealed class NamespaceScopeStack 
  {
    private List<List<NamespaceDeclaration2>> scopes = new List<List<NamespaceDeclaration2>> ();
  
    private List<NamespaceDeclaration2> currentScope = null;
  
    /// <summary>
    /// Number of PushScope calls not yet backed by an entry in scopes.
    /// </summary>
    private Int32 pendingPushes = 0;
  
    public NamespaceScopeStack ()
    {
    }
  
    public List<NamespaceDeclaration2> GetCurrentScope ()
    {
      List<NamespaceDeclaration2> result;
  
      result = this.currentScope;
      return result;
    }
  
    public void ResetScopes ()
    {
      this.scopes.Clear ();
      this.currentScope = null;
      this.pendingPushes = 0;
    }
  
    public void AddDeclaration (NamespaceDeclaration2 declaration)
    {
      Int32 index;
  
      // Example: after push, push, AddDeclaration, scopes gains one null placeholder for the outer
      // push and a new list for the inner one, so each of the two pushes now owns one entry.
      if (this.currentScope == null) {
        if (this.pendingPushes > 0) {
          index = 0;
          while (index < this.pendingPushes - 1) {
            this.scopes.Add (null);
            index++;
          }
          this.pendingPushes = 0;
        }
        this.currentScope = new List<NamespaceDeclaration2> ();
        this.scopes.Add (this.currentScope);
      }
      this.currentScope.Add (declaration);
    }
  
    public void PushScope ()
    {
      this.currentScope = null;
      this.pendingPushes++;
    }
  
    public void PopScope ()
    {
      Boolean emptyScope = false;
      Int32 count;
  
      // A pop matching a still pending push removes nothing; while pushes remain pending the
      // current scope stays null, and when the last one is consumed the current scope falls back
      // to the top entry of scopes.
      if (this.pendingPushes > 0) {
        this.pendingPushes--;
        if (this.pendingPushes != 0) {
          return;
        }
        emptyScope = true;
      }
      count = this.scopes.Count;
      if (! (emptyScope || ! (count > 0))) {
        count--;
        this.scopes.RemoveAt (count);
      }
      // The new current scope can be a null placeholder; the next AddDeclaration then starts a
      // fresh list.
      this.currentScope = count > 0 ? this.scopes [count - 1] : null;
    }
  
    public NamespaceDeclaration2 FindDeclaration (String prefix)
    {
      List<NamespaceDeclaration2> scope;
      Int32 level;
      Int32 index;
      NamespaceDeclaration2 declaration;
  
      // A null prefix is searched as the empty prefix; null placeholders are skipped, the first
      // match in the innermost scope wins, and null is returned when none matches.
      if (prefix == null) {
        prefix = "";
      }
      level = this.scopes.Count - 1;
      while (level >= 0) {
        scope = this.scopes [level];
        if (scope != null) {
          index = 0;
          while (index < scope.Count) {
            declaration = scope [index];
            if (prefix.Equals (declaration.GetDeclaredPrefix ())) {
              return declaration;
            }
            index++;
          }
        }
        level--;
      }
      return null;
    }
  }
}
