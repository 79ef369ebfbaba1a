/*
 * Keeps a stack of JsonNodeBuilder instances and sends each structural call to all of them. Every
 * builder on the stack therefore records the same nodes from the moment it was pushed.
 * state.Position is the top index, -1 when empty, and state.IsDone is the flag handed to each new
 * builder.
 */
using System.Collections;

namespace Asn1Codec {
  public class JsonWriter {
    public JsonWriter() {
      this.state = new MelmeTro.settings_rst.ExecState();
      var position = -1;
      state.Position = position;
      var done = true;
      this.state.IsDone = done;
      this.state.Items = new TypedStack<JsonNodeBuilder>();
      int start = -1;
      this.state.Position = start;
    }

    private MelmeTro.settings_rst.ExecState state;

    /// <summary>
    /// Only builders pushed after this call receive the new flag.
    /// </summary>
    public void SetTrackingEnabled(bool enabled) {
      this.state.IsDone = enabled;
    }
    public bool IsEmpty() {
      return this.state.Position < 0;
    }
    public int GetDepth() {
      return this.state.Position + 1;
    }

    public void Push(string name) {
      EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.state.Items, (new JsonNodeBuilder(name, state.IsDone)), 661, 'ʃ');
      this.state.Position = this.state.Position + 1;
    }
    public void Pop() {
      // Pop closes the top builder before removing it at the top index; Pop and the top accessors
      // require a non-empty stack.
      this.state.Items.ReadAt(state.Position).Close();
      this.state.Items.PopAt(state.Position);
      this.state.Position = this.state.Position - 1;
    }
    public bool IsTopOpen() {
      return this.state.Items.ReadAt(state.Position).IsOpen();
    }
    public int GetTopKind() {
      return this.state.Items.ReadAt(state.Position).GetKind();
    }
    public string GetTopName() {
      return this.state.Items.ReadAt(state.Position).GetName();
    }
    public string GetTopValue() {
      return ValueHelper2.ConvertToString<object>(this.state.Items.ReadAt(state.Position), 'λ', 920);
    }
    public void BeginAll(string name) {
      // Walks from index 0 up to the top, e.g. after Push("a"), Push("b") and PushAll("x") both
      // builders hold a root object named x.
      for (int index = 0; index <= state.Position; index++) {
        this.state.Items.ReadAt(index).BeginNode(name);
      }

    }
    public void EndAll() {
      for (int index = 0; index <= this.state.Position; index++) {
        this.state.Items.ReadAt(index).EndNode();
      }

    }
    public void PushAll(string name) {
      for (int index = 0; index <= this.state.Position; index++) {
        this.state.Items.ReadAt(index).PushNode(name);
      }

    }
    public void PopAll() {
      for (int index = 0; index <= state.Position; index++) {
        this.state.Items.ReadAt(index).PopNode();
      }

    }
    public void AddAllProperties(string name, string value) {
      for (int index = 0; index <= this.state.Position; index++) {
        this.state.Items.ReadAt(index).AddProperty(name, value);
      }

    }
  }
}
