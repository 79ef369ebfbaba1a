/*
 * Holds one string, set at construction and empty by default.
 */
using System;

namespace SqlFunctions
{ 
internal sealed class TextHolder {
  String text = "";
  internal TextHolder() : this("") {
  }
  internal TextHolder(String text) {
    this.text = text;
  }
}
}
