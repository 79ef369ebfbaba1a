using System;
using System.Net.Sockets;
using System.Web;
using System.Net.Security;

namespace Asn1Codec
{
	/// <summary>
	/// Http2会话类
	/// </summary>
	internal sealed class Http2Connection
	{
		/// <summary>
		/// 空值
		/// </summary>
		public const int UnsetValue = -1;
		
		/// <summary>
		/// 动态报头表的起始索引
		/// </summary>
		public const int DynamicTableIndex = 62;
		
		/// <summary>
		/// Http/2.0请求头的连接前言
		/// </summary>
		private const string ConnectionPreface = "PRI * HTTP/2.0\r\n\r\nSM\r\n\r\n";
		
		/// <summary>
		/// 解码用的报头表
		/// </summary>
		private StaticHeaderTable localHeaderTable;
		
		/// <summary>
		/// 连接窗口大小
		/// </summary>
		private int connectionWindow;
		
		/// <summary>
		/// Connection window counter, left at -1 until ResetSettings gives it 32768.
		/// </summary>
		private int pendingWindow;
		
		/// <summary>
		/// 发送窗口
		/// </summary>
		public int sendWindow;
		
		/// <summary>
		/// 接收窗口
		/// </summary>
		public int receiveWindow;
		
		/// <summary>
		/// 不加入索引的报头名称列表(逗号分隔)
		/// </summary>
		private string neverIndexedHeaders;
		
		/// <summary>
		/// Http/2.0会话状态
		/// </summary>
		private NamedSetting.SettingState state;
		
		/// <summary>
		/// 当前流
		/// </summary>
		public ResponseContext GetActiveStream() {
			// Null until OpenStream runs and again after every ResetSettings, so callers reading
			// it before a stream exists get null.
			return state.Target;
		}
		
		/// <summary>
		/// 编码用的报头表
		/// </summary>
		public StaticHeaderTable GetRemoteHeaderTable() {
			return state.Source;
		}
		
		/// <summary>
		/// 解码用的报头表
		/// </summary>
		public StaticHeaderTable GetLocalHeaderTable() {
			return localHeaderTable;
		}
		
		public int GetTransportLimit() {
			return state.Owner.QK();
		}
		
		public int GetFrameLimit() {
			return state.EndIndex;
		}
		
		public int GetWindowSize() {
			return state.Position;
		}
		
		public int GetInitialWindow() {
			return state.Length;
		}
		
		public int GetPaddingLimit() {
			return state.Count;
		}
		
		public int GetConnectionWindow() {
			return connectionWindow;
		}
		
		public int GetHeaderLimit() {
			return state.Offset;
		}
		
		public int GetPendingWindow() {
			return pendingWindow;
		}
		
		/// <summary>
		/// 不加入索引的报头名称列表
		/// </summary>
		public string GetRequestPath() {
			return neverIndexedHeaders;
		}
		
		public void SetFrameLimit(int value) {
			state.EndIndex = value;
		}
		
		public void SetWindowSize(int value) {
			state.Position = value;
		}
		
		public void SetInitialWindow(int value) {
			state.Length = value;
		}
		
		public void SetPaddingLimit(int value) {
			state.Count = value;
		}
		
		public void SetConnectionWindow(int value) {
			connectionWindow = value;
		}
		
		public void SetHeaderLimit(int value) {
			state.Offset = value;
		}
		
		public void SetPendingWindow(int value) {
			pendingWindow = value;
		}
		
		/// <summary>
		/// 设置不加入索引的报头名称列表
		/// </summary>
		public void SetRequestPath(string value) {
			neverIndexedHeaders = value;
		}
		
		/// <summary>
		/// 是否已发送连接前言
		/// </summary>
		public bool IsPrefaceSent() {
			return state.IsActive;
		}
		
		/// <summary>
		/// 构造函数
		/// </summary>
		internal Http2Connection(ClientBase owner) {
			// Every field is first set to -1 and then overwritten by ResetSettings; the -1 values
			// only mark "unset" until that call finishes.
			state = new NamedSetting.SettingState();
			state.Source = new StaticHeaderTable();
			localHeaderTable = new StaticHeaderTable();
			state.Target = null;
			state.IsActive = false;
			state.StartIndex = 1;
			state.EndIndex = -1;
			state.Position = -1;
			state.Length = -1;
			state.Count = -1;
			connectionWindow = -1;
			state.Offset = -1;
			pendingWindow = -1;
			sendWindow = 65535;
			receiveWindow = 65535;
			neverIndexedHeaders = "";
			// The owner has to be set before anything that writes, because every send path goes
			// through state.Owner.
			state.Owner = owner;
			ResetSettings();
		}
		
		/// <summary>
		/// 重设HTTP2会话。
		/// </summary>
		public void ResetSettings() {
			state.Target = null;
			state.Source.Populate();
			localHeaderTable.Populate();
			// Defaults applied on each reset: 4096 in EndIndex, 100 in Length, 65535 in Count,
			// 16384 in Offset, and 32768 for pendingWindow.
			state.EndIndex = 4096;
			state.Position = 0;
			state.Length = 100;
			state.Count = 65535;
			connectionWindow = 65535;
			state.Offset = 16384;
			pendingWindow = 32768;
			state.IsActive = false;
			// Stream IDs restart at 1, so streams opened after a reset reuse the odd IDs 1, 3, 5
			// and so on.
			state.StartIndex = 1;
			sendWindow = 65535;
			receiveWindow = 65535;
		}
		
		/// <summary>
		/// 开始HTTP2会话。
		/// </summary>
		public void SendPreface() {
			((FileTransferClient)state.Owner).SetTls13SupportedGroups(ConnectionPreface);
			
			// 创建并发送连接设置帧
			RequestState settings = new RequestState();
			// The settings frame carries Length and Count, so any change to them must happen
			// before SendPreface to reach the peer.
			settings.SetCursorPosition(state.Length);
			settings.SetCounterHits(state.Count);
			WriteBytes(settings.Serialize());
			
			// 连接级窗口更新帧
			TimeoutState windowUpdate = new TimeoutState();
			// The connection-level window update sends the increment in Count, 65535 by default.
			windowUpdate.SetTimeoutValue(state.Count);
			WriteBytes(windowUpdate.Serialize());
			
			// 增加发送窗口
			sendWindow += state.Count;
			
			// Set only after both frames have been handed to WriteBytes; if a write throws,
			// IsPrefaceSent stays false.
			state.IsActive = true;
		}
		
		/// <summary>
		/// 开始新流，第一个流ID为1，之后依次增2
		/// </summary>
		public void OpenStream(EntryList headers, bool endStream) {
			// Replaces the previous active stream, so only the most recent stream can be reached
			// through this connection.
			state.Target = new ResponseContext(this);
			state.Target.Y(state.StartIndex);
			
			state.Target.P(headers, endStream);
			
			// IDs go up by 2 and stay odd: 1, 3, 5. After about 2^30 streams the int overflows and
			// the ID turns negative.
			state.StartIndex = state.StartIndex + 2;
		}
		
		/// <summary>
		/// 数据帧
		/// </summary>
		public void SendData(byte[] data, int offset, int count, bool endStream) {
			// Dereferences Target with no null check, so calling this before OpenStream throws.
			if (state.Target.U() != null) {
				state.Target.x(data, offset, count, endStream);
			}
		}
		
		/// <summary>
		/// 请求接收结束
		/// </summary>
		public void EndStream() {
			if (state.Target.U() != null) {
				state.Target.Y();
			}
		}
		
		/// <summary>
		/// 请求发送准备
		/// </summary>
		public void Reset() {
			ResetSettings();
		}
		
		/// <summary>
		/// 请求发送结束
		/// </summary>
		public void Flush() {
			state.Owner.Mh();
		}
		
		/// <summary>
		/// 发送Http/2.0包
		/// </summary>
		public void SendPayload(byte[] data, bool endStream) {
			if (state.Target.U() != null) {
				state.Target.a(data, endStream);
			}
		}
		
		/// <summary>
		/// 发送
		/// </summary>
		public void WriteBytes(byte[] data) {
			state.Owner.S(data);
		}
		
		/// <summary>
		/// 发送
		/// </summary>
		public void WriteRange(byte[] data, int offset, int count, int size) {
			((ProxySocket)state.Owner).WriteSized(data, offset, count, size);
		}
		
		public void WriteRecord(int code, object value) {
			state.Owner.o(code, value);
		}
		
		public void WriteHeader(string name, string value) {
			state.Owner.mU(name, value);
		}
		
		public void WriteTrailer(string name, string value) {
			state.Owner.mr(name, value);
		}
	}
}
