/*
 * Computes a Modbus-style CRC16 over six bytes typed as a hexadecimal number and shows the result
 * in hex. calculation parses txt_crc and takes its six low-order bytes from most to least
 * significant. It feeds each byte through the same eight-step shift-and-XOR loop, carrying the
 * running register in flag from one byte to the next. Enter in the text box (CheckKeys) and the
 * Calculation button both call calculation. Enter alternates between computing and clearing,
 * tracked by tog, while the other button clears the box and sets the label back to 0.
 */
using System;
using System.Windows.Forms;
namespace CRC
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
            // Making txt_crc the active control lets the user type and press Enter straight away
            // without clicking the box first.
            this.ActiveControl = txt_crc;
            txt_crc.Focus();
        }

        private long[] data = new long[8];// 暫存器宣告
        private long[] exac = new long[3];// 暫存器宣告
        /// <summary>
        /// 1 means the next Enter computes and 0 means the next Enter clears; only CheckKeys reads
        /// or changes it.
        /// </summary>
        private int tog = 1;// 存取鍵盤輸入確定後是否輸出數值
        private int low_byte;// 儲存低位元組
        private int high_byte;// 儲存高位元組
        private int c = 0;// 迴圈計數
        /// <summary>
        /// 0xA001 is the bit-reversed form of the CRC16 polynomial 0x8005, used because the loops
        /// shift the register right.
        /// </summary>
        private int a = 0xA001;// 常數定義
        /// <summary>
        /// 0xFFFF is the starting register; XORing it with the first byte is the same as starting
        /// from 0xFFFF and folding that byte in.
        /// </summary>
        private int b = 0xFFFF;// 常數定義
        private int low = 0xFF;// 常數定義
        private int high = 0xFF00;// 常數定義
        /// <summary>
        /// Holds the unswapped register after each byte so the next step can XOR its own byte into
        /// it.
        /// </summary>
        private long flag; // 動態臨時暫存器

        private void CheckKeys(object sender, KeyPressEventArgs e)// 判斷鍵盤輸入
        {
            // On Enter, a non-empty box toggles: the first press shows the CRC and the second
            // clears. An empty box always resets to the computing state.
            if (e.KeyChar == '\r')
            {
                if (txt_crc.Text != string.Empty)
                {
                    if (tog == 1)
                    {
                        calculation();
                        tog = 0;
                    }
                    else
                    {
                        tog = 1;
                        lb_crc.Text = "0";
                        txt_crc.Text = string.Empty;
                    }
                }
                else
                {
                    tog = 1;
                    lb_crc.Text = "0";
                    txt_crc.Text = string.Empty;
                }
            }
        }

        private void calculation()// 計算CRC值判斷，並將值輸出至介面上
        {
            if (txt_crc.Text != string.Empty)
            {
                //1
                try
                {
                    // Only this parse is guarded; the five parses below read the same text, so
                    // they succeed once this one has. Bad hex shows the exception message and
                    // leaves the label unchanged.
                    data[0] = Convert.ToInt64(txt_crc.Text, 16);// 將txt_crc內容由16進制字串轉成64位元整數
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                // Masking and then shifting by 40 keeps bits 40–47, the most significant of the
                // six bytes. Digits above the twelfth are dropped, and shorter input acts as if
                // padded with leading zero bytes, e.g. "0103" gives 00 00 00 00 01 03.
                data[0] = (data[0] & 0xff0000000000) >> 32 >> 8;// 取出第一個Byte
                data[0] = data[0] ^ b;// 第一個Byte與初始值FFFF做XOR
                // CRC 運算
                c = 0;
                // Eight right shifts per byte; whenever the bit shifted out is 1 the polynomial is
                // XORed in, which keeps the register within 16 bits.
                while (c < 8)
                {
                    if ((data[0] & 0x1) == 0x1)
                    {
                        data[0] = (data[0] >> 1) ^ a;
                    }
                    else
                        data[0] = data[0] >> 1;
                    c++;
                }// end while crc

                flag = data[0];   // 暫存第一次CRC的值
                exac[0] = data[0] >> 8;// 將data[0]運算完後的值向右邊位移八個bits值放置第一欄
                exac[1] = (data[0] & 0xff);// 取低位元Byte放置第二欄
                // Swaps the high and low bytes, e.g. 0x0A84 becomes 0x840A; the chain continues
                // from flag, not from this swapped value.
                data[0] = exac[1] << 8 | exac[0];// 高低位元Byte互換


                //2
                data[1] = Convert.ToInt64(txt_crc.Text, 16);// 將txt_crc內容由16進制字串轉成64位元整數
                data[1] = (data[1] & 0xff00000000) >> 32;// 取出第二個Byte
                // From the second byte on, each byte is XORed into the previous register rather
                // than into 0xFFFF.
                data[1] = flag ^ data[1];
                // CRC 运算
                c = 0;
                while (c < 8)
                {
                    if ((data[1] & 0x1) == 0x1)
                    {
                        data[1] = (data[1] >> 1) ^ a;
                    }
                    else
                        data[1] = data[1] >> 1;
                    c++;
                }// end while crc

                flag = data[1]; // 暫存第二次CRC的值
                exac[0] = data[1] >> 8;
                exac[1] = (data[1] & 0xff);
                data[1] = exac[1] << 8 | exac[0];


                //3

                data[2] = Convert.ToInt64(txt_crc.Text, 16);
                data[2] = (data[2] & 0xff000000) >> 16 >> 8;
                data[2] = flag ^ data[2];
                // CRC 运算
                c = 0;
                while (c < 8)
                {
                    if ((data[2] & 0x1) == 0x1)
                    {
                        data[2] = (data[2] >> 1) ^ a;
                    }
                    else data[2] = data[2] >> 1;
                    c++;
                }// end while crc

                flag = data[2];
                exac[0] = data[2] >> 8;
                exac[1] = (data[2] & 0xff);
                data[2] = exac[1] << 8 | exac[0];


                // 4
                data[3] = Convert.ToInt64(txt_crc.Text, 16);
                data[3] = (data[3] & 0xff0000) >> 16;
                data[3] = flag ^ data[3];
                // CRC 运算
                c = 0;
                while (c < 8)
                {
                    if ((data[3] & 0x1) == 0x1)
                    {
                        data[3] = (data[3] >> 1) ^ a;
                    }
                    else data[3] = data[3] >> 1;
                    c++;
                }// end while crc

                flag = data[3];
                exac[0] = data[3] >> 8;
                exac[1] = (data[3] & 0xff);
                data[3] = exac[1] << 8 | exac[0];


                // 5
                data[4] = Convert.ToInt64(txt_crc.Text, 16);
                data[4] = (data[4] & 0xff00) >> 8;
                data[4] = flag ^ data[4];
                // CRC 运算
                c = 0;
                while (c < 8)
                {
                    if ((data[4] & 0x1) == 0x1)
                    {
                        data[4] = (data[4] >> 1) ^ a;
                    }
                    else data[4] = data[4] >> 1;
                    c++;
                }// end while crc
                flag = data[4];
                exac[0] = data[4] >> 8;
                exac[1] = (data[4] & 0xff);
                data[4] = exac[1] << 8 | exac[0];


                // 6
                data[5] = Convert.ToInt64(txt_crc.Text, 16);
                // The last byte is the lowest eight bits of the input.
                data[5] = (data[5] & 0xff);
                data[5] = flag ^ data[5];
                // CRC 运算
                c = 0;
                while (c < 8)
                {
                    if ((data[5] & 0x1) == 0x1)
                    {
                        data[5] = (data[5] >> 1) ^ a;
                    }
                    else data[5] = data[5] >> 1;
                    c++;
                }// end while crc

                flag = data[5];
                exac[0] = data[5] >> 8;
                exac[1] = (data[5] & 0xff);
                data[5] = exac[1] << 8 | exac[0];
                // The swapped final register is shown as four hex digits, low CRC byte first,
                // which is the order Modbus sends it; for input 010300000001 the label reads 840A.
                lb_crc.Text = data[5].ToString("X4");        // 以16進制顯示
            }
        }

        private void btn_cal_Click(object sender, EventArgs e)
        {
            calculation();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Only the label and the box are reset here; tog keeps its value.
            lb_crc.Text = "0";
            txt_crc.Text = string.Empty;
        }
    }
}
