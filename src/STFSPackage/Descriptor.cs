namespace Rennetix.STFSPackage
{
    #region imports

    using System;
    using System.Collections.Generic;

    using Rennetix.Functions;
    using Rennetix.IOPackage;

    #endregion

    /// <summary>
    ///     Classe para a representação do descritor do pacote STFS
    /// </summary>
    public sealed class Descriptor
    {
        #region Fields

        private readonly byte _baseByte;
        private readonly BlockRecord _blockRecord = new BlockRecord();
        private readonly byte[] _fileTableBlock = new byte[5];
        private readonly uint _totalAllocatedBlockCount;
        private readonly uint[] _spaceBetween = new uint[3];
        private byte _shift;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Construtor interno que recebe o stream como parametro.
        /// </summary>
        /// <param name="mainIo">Stream que contém o descritor.</param>
        internal Descriptor(RWStream mainIo)
        {
            // The value at 832 is rounded up to a 4096 multiple and only bits 12-15 are kept. For
            // example, 0x971A + 0xFFF = 0xA719, which gives 0xA.
            mainIo.Position = 832L;
            int headerSize = mainIo.ReadInt32();
            _baseByte = (byte) ((headerSize + 4095 & 61440) >> 12);
            // Bytes 889 and 890 must be 36 and 0. The low two bits of the byte at 891 must fit the
            // base byte.
            mainIo.Position = 889L;
            if (mainIo.ReadUInt8() != 36)
            {
                throw new Exception("Invalid STFS format");
            }

            if (mainIo.ReadUInt8() != 0)
            {
                throw new Exception("Invalid STFS format");
            }

            byte flagByte = (byte) (mainIo.ReadUInt8() & 3);
            _fileTableBlock = mainIo.ReadBytes(5);
            // The allocated block count and the unallocated block count are read in that order
            // from 917.
            mainIo.Position = 917L;
            _totalAllocatedBlockCount = mainIo.ReadUInt32();
            uint totalUnallocatedBlockCount = mainIo.ReadUInt32();
            // A base of 0xA needs flag 0 or 2 and uses Type1 (shift 1). A base of 0xB needs flag 1
            // and uses Type0 (shift 0). Anything else is rejected.
            switch (_baseByte)
            {
                case 0xa:
                    switch (flagByte)
                    {
                        case 0:
                        case 2:
                            SetStructure(StructureType.Type1);
                            break;

                        default:
                            throw new Exception("Invalid STFS format");
                    }

                    break;

                case 0xb:
                    if (flagByte != 1)
                    {
                        throw new Exception("Invalid STFS format");
                    }

                    SetStructure(StructureType.Type0);
                    break;

                default:
                    throw new Exception("Invalid STFS format");
            }

            // _spaceBetween[2] is the maximum block count for the chosen layout.
            if (_totalAllocatedBlockCount > _spaceBetween[2])
            {
                throw new Exception("Max Block Count Invalid");
            }

            // Bit 1 of the flag byte goes to bit 30, which BlockRecord.Index reads. The
            // unallocated count starts at bit 15, and BlocksFree returns only its low 15 bits.
            _blockRecord = new BlockRecord(
                (uint) ((flagByte >> 1 & 1) << 30) | totalUnallocatedBlockCount << 15);
            // Shrinks the count to the last block whose data offset lies inside the stream. If no
            // block does, the count becomes 0.
            for (uint i = _totalAllocatedBlockCount; i > 0u; i--)
            {
                _totalAllocatedBlockCount = i;
                if (GenerateDataOffset(i - 1u) < mainIo.Length)
                {
                    return;
                }
            }

            _totalAllocatedBlockCount = 0u;
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Converte o bloco para o offset de escrita.
        /// </summary>
        /// <param name="block">Bloqueio a ser convertido para offset.</param>
        /// <returns>Valor representando o offset.</returns>
        private long BlockToOffset(uint block)
        {
            try
            {
                // For example, block 2 with BaseBlock 0xB000 gives 8192 + 45056 = 53248.
                return block*4096u + BaseBlock;
            }
            catch (Exception)
            {
                throw new Exception("Unknown Error!");
            }
        }

        /// <summary>
        ///     Gerar o offset dos dados hashs, com a árvore no level passado como parametro.
        /// </summary>
        /// <param name="block">Bloqueio a gerar o offset.</param>
        /// <param name="tree">Level da árvore.</param>
        /// <returns>Offset gerado.</returns>
        internal long GenerateBaseOffset(uint block, TreeLevel tree)
        {
            try
            {
                return BlockToOffset(GenerateHashBlock(block, tree));
            }
            catch
            {
                throw new Exception("Unknown error occurred");
            }
        }

        /// <summary>
        ///     Gerar o bloqueio dos dados.
        /// </summary>
        /// <param name="block">Bloqueio de partida.</param>
        /// <returns>Bloqueio gerado.</returns>
        private uint GenerateDataBlock(uint block)
        {
            // Out-of-range blocks return the value 16777215.
            if (block >= 4913000u)
            {
                return 16777215u;
            }

            try
            {
                // Steps past hash blocks placed between the data blocks. There is one (1 <<
                // _shift) per 170 data blocks, more per 28900, and one more beyond 28900. For
                // example, block 200 gives 202 with shift 0 and 204 with shift 1.
                var dataBlock = (block/BlockLevel[0] + 1u << _shift) + block;
                if (block < BlockLevel[0])
                {
                    return dataBlock;
                }

                dataBlock += (block/BlockLevel[1] + 1u << _shift);
                if (block < BlockLevel[1])
                {
                    return dataBlock;
                }

                return dataBlock + (1u << _shift);
            }
            catch (Exception)
            {
                throw new Exception("Unknown Error!");
            }
        }

        /// <summary>
        ///     Gerar offset dos dados.
        /// </summary>
        /// <param name="block">Bloqueio de partida.</param>
        /// <returns>Offset gerado.</returns>
        internal long GenerateDataOffset(uint block)
        {
            try
            {
                return block >= 4913000u ? 16777215L : BlockToOffset(GenerateDataBlock(block));
            }
            catch (Exception)
            {
                throw new Exception("Unknown Error!");
            }
        }

        /// <summary>
        ///     Gera o bloqueio da hash.
        /// </summary>
        /// <param name="block">Bloqueio de partida.</param>
        /// <param name="tree">Level da árvore.</param>
        /// <returns>Bloqueio gerado.</returns>
        private uint GenerateHashBlock(uint block, TreeLevel tree)
        {
            if (block >= 4913000u)
            {
                return 16777215u;
            }

            uint hashBlock;
            try
            {
                switch (tree)
                {
                    case TreeLevel.L0:
                        // For example, with Type0 and block 200: 1 * 171, plus 1 once past 170,
                        // gives 172.
                        hashBlock = block/BlockLevel[0]*_spaceBetween[0];
                        if (block >= BlockLevel[0])
                        {
                            hashBlock += block/BlockLevel[1] + 1u << _shift;
                            if (block >= BlockLevel[1])
                            {
                                hashBlock += 1u << _shift;
                            }
                        }

                        break;

                    case TreeLevel.L1:
                        // Below 28900 the single level-1 block sits at _spaceBetween[0].
                        if (block >= BlockLevel[1])
                        {
                            hashBlock = SpaceBetween[1]*(block/BlockLevel[1]) + (1u << _shift);
                        }
                        else
                        {
                            hashBlock = _spaceBetween[0];
                        }

                        break;

                    case TreeLevel.L2:
                        // There is only one level-2 block, always at _spaceBetween[1].
                        hashBlock = SpaceBetween[1];
                        break;

                    default:
                        hashBlock = 16777215u;
                        break;
                }
            }
            catch
            {
                throw new Exception("Unknown error occurred");
            }

            return hashBlock;
        }

        /// <summary>
        ///     Gera o ofsset da hash.
        /// </summary>
        /// <param name="block">Bloqueio de partida.</param>
        /// <param name="tree">Level da árvore.</param>
        /// <returns>Offset gerado.</returns>
        internal long GenerateHashOffset(uint block, TreeLevel tree)
        {
            if (block >= 4913000u)
            {
                return 16777215L;
            }

            long offset;
            try
            {
                offset = BlockToOffset(GenerateHashBlock(block, tree));
                switch (tree)
                {
                    case TreeLevel.L0:
                        // Each hash entry is 24 bytes, indexed within its group of 170. For
                        // example, block 200 is entry 30, at +720.
                        offset += 24u*(block%BlockLevel[0]);
                        break;
                    
                    case TreeLevel.L1:
                        // The entry index is the level-0 group number, modulo 170.
                        offset += 24u*(block/BlockLevel[0]%BlockLevel[0]);
                        break;

                    case TreeLevel.L2:
                        // The entry index is the level-1 group number, modulo 170.
                        offset += 24u*(block/BlockLevel[1]%BlockLevel[0]);
                        break;
                }
            }
            catch (Exception)
            {
                throw new Exception("Unknown error occurred");
            }

            return offset;
        }

        /// <summary>
        ///     Seta qual será o tipo (structure) utilizado pelo descriptor.
        /// </summary>
        private void SetStructure(StructureType type)
        {
            // Type returns (StructureType)_shift, so each enum value must match the shift set
            // here.
            switch (type)
            {
                case StructureType.Type0:
                    _spaceBetween[0] = 171u;
                    _spaceBetween[1] = 29071u;
                    _spaceBetween[2] = 1042394u;
                    _shift = 0;
                    return;

                case StructureType.Type1:
                    _spaceBetween[0] = 172u;
                    _spaceBetween[1] = 29242u;
                    _spaceBetween[2] = 1036299u;
                    _shift = 1;
                    break;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Auto propriedade que retorna o conteúdo do bloqueio base.
        /// </summary>
        internal ushort BaseBlock
        {
            get
            {
                // For example, a base byte of 0xB gives 0xB000 = 45056.
                return (ushort) (_baseByte << 12);
            }
        }

        /// <summary>
        ///     Auto propriedade que retorna o valor do bloqueio total alocado.
        /// </summary>
        internal uint BlockCount
        {
            get
            {
                return _totalAllocatedBlockCount;
            }
        }

        /// <summary>
        ///     Auto propriedade que retorna um array de inteiros unsigned com dois bloqueios.
        /// </summary>
        private uint[] BlockLevel
        {
            get
            {
                // A fresh array is returned on every access.
                return new[] {170u, 28900u};
            }
        }

        /// <summary>
        ///     Auto propriedade que retorna o value do bloqueio da tabela do arquivo.
        /// </summary>
        public uint FileTableBlock
        {
            get
            {
                // Bytes 2-4 hold the block number, least significant first. Bytes 0-1 hold a
                // count.
                return (uint) _fileTableBlock[4] << 16 | (uint) _fileTableBlock[3] << 8 | _fileTableBlock[2];
            }
        }

        /// <summary>
        ///     Acessa a quantidade de bloqueio da tabela de pastas.
        /// </summary>
        public uint FolderTableBlockCount
        {
            set
            {
                // Only 10 bits are kept. For example, 1030 (0x406) is stored as 6.
                _fileTableBlock[0] = (byte) (value & 255u);
                _fileTableBlock[1] = (byte) (value >> 8 & 3u);
            }
        }

        /// <summary>
        ///     Auto propriedade que retorna a quantidade de bloqueio da tabela de arquivos.
        /// </summary>
        public ushort FileTableBlockCount
        {
            get
            {
                // Reads all of byte 1, including bits the setter never writes.
                return (ushort) (_fileTableBlock[1] << 8 | _fileTableBlock[0]);
            }
        }

        /// <summary>
        ///     Auto propriedade que retorna o espaço entre os bloqueios.
        /// </summary>
        private uint[] SpaceBetween
        {
            get
            {
                return _spaceBetween;
            }
        }

        /// <summary>
        ///     Auto propriedade que retorna qual é o tipo de estrutura que está sendo utilizada.
        /// </summary>
        internal StructureType Type
        {
            get
            {
                return (StructureType) _shift;
            }
        }

        #endregion

        /// <summary>
        ///     Auto propriedade que retorna o bloqueio (blockrecord) alocado para armazenar os dados.
        /// </summary>
        internal BlockRecord BlockRecord
        {
            get
            {
                return _blockRecord;
            }
        }

        /// <summary>
        ///     Propriedade que recupera o array do descritor.
        /// </summary>
        internal byte[] GetDescriptor
        {
            get
            {
                // Type0 always writes 1 here. Type1 puts Index in bit 1, which is where the
                // constructor read it.
                byte flagByte = 1;
                if (Type == StructureType.Type1)
                {
                    flagByte = (byte) (_blockRecord.Index << 1);
                }

                // The layout mirrors the read offsets: 3 + 5 + 20 bytes runs from 889 to 917,
                // where the allocated count starts. The 20 bytes in between come back as zeros.
                var list = new List<byte> {36, 0, flagByte};
                list.AddRange(_fileTableBlock);
                list.AddRange(new byte[20]);
                list.AddRange(IsoFunctions.UInt32ToBytesArray(_totalAllocatedBlockCount));
                // The free count written here holds only the 15 bits kept in the block record.
                list.AddRange(IsoFunctions.Int32ToBytesArray(_blockRecord.BlocksFree));
                return list.ToArray();
            }
        }
    }
}
