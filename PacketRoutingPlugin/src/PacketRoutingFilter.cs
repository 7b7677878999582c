/*
 * Decides whether a captured Ethernet frame matches a set of optional criteria: protocol, source
 * and destination address prefix, and source and destination port. isPacketValid first walks the
 * Ethernet, IPv4 and TCP or UDP headers into locals, then each configured criterion votes true or
 * false and the operand combines the votes. A filter is configured through its setters and matches
 * nothing until activate is called.
 */
using System;
using System.Collections;

namespace PacketRoutingPlugin
{
	public class PacketRoutingFilter
	{
		/// <summary>
		/// Offsets within the 14-byte Ethernet header; the EtherType sits at byte 12 and only 0x800
		/// frames are parsed further.
		/// </summary>
		private static int eth_len = 14;
		private static int eth_p_idx = 12;
		private static ushort eth_p_ip = 0x800;
	
		/// <summary>
		/// Offsets from the start of the IP header: the protocol byte is at 9, the source address
		/// at 12 and the destination address at 16.
		/// </summary>
		private static int ip_wd = 4;
		private static int ip_len_idx = 0;
		private static int ip_src_idx = 3*ip_wd;
		private static int ip_dst_idx = 4*ip_wd;
		private static int ip_p_idx = 2*ip_wd+1;
		private static byte ip_p_tcp = 6;
		private static byte ip_p_udp = 17;

		/// <summary>
		/// TCP ports are at offsets 0 and 2; the data offset byte is at 12.
		/// </summary>
		private static int tcp_wd = 4;
		private static int tcp_len_idx = 3*tcp_wd;
		private static int tcp_sp_idx = 0;
		private static int tcp_dp_idx = 2;
		
		/// <summary>
		/// UDP ports are at offsets 0 and 2, and the length field starts at offset 4.
		/// </summary>
		private static int udp_wd = 4;
		private static int udp_len_idx = udp_wd;
		private static int udp_sp_idx = 0;
		private static int udp_dp_idx = 2;
		private static bool DEBUG = false;
		//constants
		enum Protocol{TCP,UDP,NONE};
		enum Operand{OR,AND};

		//vars
		string srcIPAddress;
		string destIPAddress;
		ushort srcPort;
		ushort destPort;
		string name;

		/// <summary>
		/// Ports are ushort and cannot be null, so these flags tell a port set to 0 apart from no
		/// port criterion.
		/// </summary>
		bool isSrcPortSet = false;
		bool isDestPortSet = false;

		/// <summary>
		/// NONE means no protocol criterion. A new filter uses AND and stays inactive, rejecting
		/// every frame, until activate.
		/// </summary>
		Protocol protocol = Protocol.NONE;
		Operand operand = Operand.AND;
		bool active = false;

		public PacketRoutingFilter()
		{
		}
		public void setName(string name)
		{
			this.name = name;
		}
		public void setProtocol(string protocol)
		{
			// The name is compared case-insensitively with the enum name, so "udp" and "UDP" both
			// work; an unknown name is logged and the earlier protocol stays.
			if(protocol.ToUpper().Equals(Protocol.TCP.ToString()))
				this.protocol = Protocol.TCP;
			else if(protocol.ToUpper().Equals(Protocol.UDP.ToString()))
				this.protocol = Protocol.UDP;
			else
				Console.WriteLine("Invalid protocol mentioned ="+protocol+" Valid protocols are tcp and udp");
		}
		public void setSourceIPAddress(string srcIPAddress)
		{
			this.srcIPAddress = srcIPAddress;
		}
		public void setDestinationIPAddress(string destIPAddress)
		{
			this.destIPAddress = destIPAddress;
		}
		public void setOperand(string operand)
		{
			if(operand.ToUpper().Equals(Operand.AND.ToString()))
				this.operand = Operand.AND;
			else if(operand.ToUpper().Equals(Operand.OR.ToString()))
				this.operand = Operand.OR;
			else
				Console.WriteLine("Invalid operand mentioned ="+operand+" Valid operands are AND and OR");
		}
		public void setSourcePort(ushort srcPort)
		{
			this.srcPort = srcPort;
			isSrcPortSet = true;
		}
		public void setDestinationPort(ushort destPort)
		{
			this.destPort = destPort;
			isDestPortSet = true;
		}
		/// <summary>
		/// The flag is read on every isPacketValid call, so a filter can be switched on and off
		/// after it has been added.
		/// </summary>
		public void activate()
		{
			this.active = true;
		}
		public void deactivate()
		{
			this.active = false;
		}
		private ushort GetUShort(byte[] s, int index)
		{
			ushort ua = 0;
			// Network order: the first byte is the high byte, e.g. 0x08,0x00 gives 0x0800.
			ua+=(ushort)(s[index]<<8);
			ua+=s[index+1];
			return ua;
		}
		private string GetIp(byte[] s,int index)
		{
			string ip = "";
			for(int i=0;i<4;i++)
			{
				ip+=s[index+i];
				if(i!=3)
					ip+=".";
			}
			return ip;
		}
		public bool isPacketValid(byte[] packet_data)
		{
			if(!active)
				return false;
			byte[] packet = packet_data;
			string ip_src_addr=null, ip_dst_addr=null;
			// These stay at their defaults unless the whole Ethernet, IP and TCP or UDP walk
			// succeeds, so an ICMP frame, for example, leaves prot NONE, both addresses null and
			// both ports 0.
			Protocol prot = Protocol.NONE;
			ushort sp=0, dp=0;
			int req_len=0;
			int origlen = packet.Length;
			int seglen=0;
			int len = origlen;

			if(len >= eth_len)
			{
				// Frames shorter than the Ethernet header leave prot NONE and both addresses null,
				// so protocol and address criteria then fail.
				ushort ethp = GetUShort(packet,seglen+eth_p_idx);
				if(DEBUG)
					Console.WriteLine("ethernet protocol "+ethp);

				if(ethp == eth_p_ip)
				{
					if(DEBUG)
						Console.WriteLine ("ip packet");

					seglen += eth_len;
					len -= eth_len;

					if(len > ip_len_idx)
					{
						// The low nibble of the first IP byte is the header length in 32-bit
						// words, e.g. 0x45 gives 5*4 = 20 bytes.
						req_len = (packet[seglen])&0x0f;
						req_len *= ip_wd;
						if(DEBUG)
							Console.WriteLine("ip packet length "+req_len);

						// At least 20 bytes are needed to read the destination address at offset
						// 16.
						if(req_len >= ip_dst_idx + ip_wd && len >= req_len)
						{
							string ip_src = GetIp(packet, seglen+ip_src_idx);
							string ip_dst = GetIp(packet, seglen+ip_dst_idx);
							if(DEBUG)
							{
								Console.WriteLine ("ip source address "+ip_src);
								Console.WriteLine("ip destination address "+ip_dst);
							}
							byte protocol = packet[seglen+ip_p_idx];
							if(DEBUG)
								Console.WriteLine("ip protocol "+protocol);

							if(protocol == ip_p_tcp || protocol == ip_p_udp)
							{
								Protocol ip_prot = Protocol.TCP;
								if(protocol == ip_p_udp)
									ip_prot = Protocol.UDP;

								// Skipping by the header's own length moves past any IP options to
								// the transport header.
								len-=req_len;
								seglen+=req_len;
								if(len > 0)
								{
									if(ip_prot == Protocol.TCP)
									{
										if(len > tcp_len_idx)
										{
											// The TCP data offset is the high nibble of byte 12,
											// in words, e.g. 0x50 gives 20.
											req_len = ((packet[seglen+tcp_len_idx])&0xf0)>>4;
											req_len *= tcp_wd;
											if(DEBUG)
												Console.WriteLine ("tcp header length "+req_len);

											// Ports are taken only when the whole TCP header is
											// present; otherwise the addresses are not recorded
											// either.
											if(len >= req_len)
											{
												ushort tcp_sp = GetUShort(packet, seglen+tcp_sp_idx);
												ushort tcp_dp = GetUShort(packet, seglen+tcp_dp_idx);
												if(DEBUG)
												{
													Console.WriteLine ("tcp source port "+tcp_sp);
													Console.WriteLine("tcp destination port "+tcp_dp);
												}
												prot = Protocol.TCP;
												ip_src_addr = ip_src;
												ip_dst_addr = ip_dst;
												
												sp = tcp_sp;
												dp = tcp_dp;
											}
										}
									}
									else if(ip_prot == Protocol.UDP && len > udp_len_idx)
									{
										// Only the low-order byte at offset 4 is read, so this
										// compares against part of the UDP length field.
										req_len = packet[seglen+udp_len_idx];
										if(DEBUG)
											Console.WriteLine("udp length "+req_len);

										if(len >= req_len)
										{
											ushort udp_sp = GetUShort(packet, seglen+udp_sp_idx);
											ushort udp_dp = GetUShort(packet, seglen+udp_dp_idx);
											if(DEBUG)
											{
												Console.WriteLine("udp source port "+udp_sp);
												Console.WriteLine("udp destination port "+udp_dp);
											}
											prot = Protocol.UDP;
											ip_src_addr = ip_src;
											ip_dst_addr = ip_dst;
											sp = udp_sp;
											dp = udp_dp;
										}
									}
								}
							}
						}
					}
				}
			}
			// Each configured criterion adds "t" or "f"; unset ones add nothing.
			ArrayList filterMatcher = new ArrayList();
			if(this.protocol!=Protocol.NONE)
				if(this.protocol.Equals(prot))
					filterMatcher.Add("t");
				else
					filterMatcher.Add("f");
			if(this.srcIPAddress!=null)
				if(ip_src_addr==null)
					filterMatcher.Add("f");
				else if(ip_src_addr.StartsWith(srcIPAddress))
					filterMatcher.Add("t");
				else
					filterMatcher.Add("f");
			if(this.destIPAddress!=null)
				if(ip_dst_addr==null)
					filterMatcher.Add("f");
				else if(ip_dst_addr.StartsWith(destIPAddress))
					filterMatcher.Add("t");
				else
					filterMatcher.Add("f");
			// With no transport header parsed, sp is 0, so a source port criterion of 0 still
			// matches.
			if(this.isSrcPortSet)
				if(this.srcPort==sp)
					filterMatcher.Add("t");
				else
					filterMatcher.Add("f");
			if(this.isDestPortSet)
				if(this.destPort==dp)
					filterMatcher.Add("t");
				else
					filterMatcher.Add("f");
			
			if(this.operand.Equals(Operand.AND))
			{
				if(DEBUG)
					Console.WriteLine(!filterMatcher.Contains("f")+" Processed "+prot+" packet from ="+ip_src_addr+":"+sp+" to ="+ip_dst_addr+":"+dp);
				// With AND, every set criterion must match and at least one must be set; a filter
				// with nothing set never matches.
				return !filterMatcher.Contains("f") && filterMatcher.Contains("t");
			}
			else
			{
				if(DEBUG)
					Console.WriteLine(filterMatcher.Contains("t")+" Processed "+prot+" packet from ="+ip_src_addr+":"+sp+" to ="+ip_dst_addr+":"+dp);
				// With OR, any one matching criterion is enough.
				return filterMatcher.Contains("t");
			}
		}
	}
}
