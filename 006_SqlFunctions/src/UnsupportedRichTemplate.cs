/*
 * A Handler that rejects rich templates: the constructor, Render and Run all throw a
 * NamedException, so no instance can be obtained, and GetRoot would return null.
 */
using System;

namespace SqlFunctions
{ 
internal sealed class UnsupportedRichTemplate : Handler {
  public UnsupportedRichTemplate(String path, String content) {
    throw new NamedException("mirorel:rich_template", "Not supported in this edition.");
  }
  public ScriptElement GetRoot() {
    ScriptElement root = null;
    return root;
  }
  public void Render(RequestContext context) {
    throw new NamedException("mirorel:rich_template", "Not supported in this edition.");
  }
  public void Run() {
    throw new NamedException("mirorel:rich_template", "Not supported in this edition.");
  }
}
}
