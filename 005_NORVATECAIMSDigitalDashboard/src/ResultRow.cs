/*
 * Holds one row of results as an identifier string plus a fixed set of 101 numbered ResultData
 * slots, A0 through A100, each kept in its own private field. Every member is a plain property:
 * the getter returns the stored field and the setter overwrites it, with no checks, conversions or
 * side effects, so the class enforces no rules about what a row contains. Nothing ties the slots
 * together, so callers may fill any subset in any order, read a slot before it is set, or
 * overwrite it repeatedly, and the row reflects the last assignment to each property.
 */
namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// No constructor is declared, so the compiler's parameterless one is used and a new row starts
    /// with every field at its default value: ID is null and each slot holds the default of
    /// ResultData. There is no indexer, collection or loop over the slots, so code that picks a
    /// slot by number has to name the matching property; for example, index 37 goes through A37,
    /// which reads and writes the field a37.
    /// </summary>
    public class ResultRow
    {
        /// <summary>
        /// Backing field for ID. It stays null until the setter is called, and the setter accepts
        /// null or empty strings without complaint, so code that keys rows by ID must handle those
        /// values itself.
        /// </summary>
        private string id;
        /// <summary>
        /// Slot fields run from a0 to a100 inclusive, which makes 101 fields rather than 100, since
        /// 100 - 0 + 1 = 101. The number on each field matches the number on the property that
        /// exposes it, so a0 pairs with A0 and a100 with A100.
        /// </summary>
        private ResultData a0;
        /// <summary>
        /// Fields a1 through a99 follow the same one-field-per-slot layout. All of them are
        /// private, so outside code reaches them only through the properties A1 to A99.
        /// </summary>
        private ResultData a1;
        private ResultData a2;
        private ResultData a3;
        private ResultData a4;
        private ResultData a5;
        private ResultData a6;
        private ResultData a7;
        private ResultData a8;
        private ResultData a9;
        private ResultData a10;
        private ResultData a11;
        private ResultData a12;
        private ResultData a13;
        private ResultData a14;
        private ResultData a15;
        private ResultData a16;
        private ResultData a17;
        private ResultData a18;
        private ResultData a19;
        private ResultData a20;
        private ResultData a21;
        private ResultData a22;
        private ResultData a23;
        private ResultData a24;
        private ResultData a25;
        private ResultData a26;
        private ResultData a27;
        private ResultData a28;
        private ResultData a29;
        private ResultData a30;
        private ResultData a31;
        private ResultData a32;
        private ResultData a33;
        private ResultData a34;
        private ResultData a35;
        private ResultData a36;
        private ResultData a37;
        private ResultData a38;
        private ResultData a39;
        private ResultData a40;
        private ResultData a41;
        private ResultData a42;
        private ResultData a43;
        private ResultData a44;
        private ResultData a45;
        private ResultData a46;
        private ResultData a47;
        private ResultData a48;
        private ResultData a49;
        /// <summary>
        /// a50 sits in the middle of the range. Like every slot field, only its own property setter
        /// writes it, so assigning another slot never changes it as a side effect.
        /// </summary>
        private ResultData a50;
        private ResultData a51;
        private ResultData a52;
        private ResultData a53;
        private ResultData a54;
        private ResultData a55;
        private ResultData a56;
        private ResultData a57;
        private ResultData a58;
        private ResultData a59;
        private ResultData a60;
        private ResultData a61;
        private ResultData a62;
        private ResultData a63;
        private ResultData a64;
        private ResultData a65;
        private ResultData a66;
        private ResultData a67;
        private ResultData a68;
        private ResultData a69;
        private ResultData a70;
        private ResultData a71;
        private ResultData a72;
        private ResultData a73;
        private ResultData a74;
        private ResultData a75;
        private ResultData a76;
        private ResultData a77;
        private ResultData a78;
        private ResultData a79;
        private ResultData a80;
        private ResultData a81;
        private ResultData a82;
        private ResultData a83;
        private ResultData a84;
        private ResultData a85;
        private ResultData a86;
        private ResultData a87;
        private ResultData a88;
        private ResultData a89;
        private ResultData a90;
        private ResultData a91;
        private ResultData a92;
        private ResultData a93;
        private ResultData a94;
        private ResultData a95;
        private ResultData a96;
        private ResultData a97;
        private ResultData a98;
        private ResultData a99;
        /// <summary>
        /// Highest slot field. The class does not derive its slots from a count, so adding a slot
        /// beyond A100 means adding both a field and a property by hand, following the same
        /// pattern.
        /// </summary>
        private ResultData a100;

        /// <summary>
        /// Exposes the row's identifier, and the getter returns exactly what was last assigned.
        /// Nothing in the class compares IDs, so two rows with the same ID are still separate
        /// objects, and Equals, which is not overridden here, compares references.
        /// </summary>
        public string ID
        {
            get => 
                this.id;
            // Setters take no lock and keep no record of which properties were assigned, so the
            // class cannot report whether a row is complete. Any such tracking, and any
            // coordination between threads writing the same row, has to live with the caller.
            set => 
                this.id = value;
        }

        /// <summary>
        /// Slot 0, the first numbered property. Assigning stores the given ResultData as it is,
        /// without validation or transformation, so the getter hands back whatever the caller last
        /// passed in.
        /// </summary>
        public ResultData A0
        {
            get => 
                this.a0;
            set => 
                this.a0 = value;
        }

        /// <summary>
        /// Each property from here to A100 repeats the same expression-bodied get and set over its
        /// matching field. Changing one slot, for instance by adding validation, leaves the others
        /// untouched, so a rule meant for every slot has to be written into all 101 properties.
        /// </summary>
        public ResultData A1
        {
            get => 
                this.a1;
            set => 
                this.a1 = value;
        }

        public ResultData A2
        {
            get => 
                this.a2;
            set => 
                this.a2 = value;
        }

        public ResultData A3
        {
            get => 
                this.a3;
            set => 
                this.a3 = value;
        }

        public ResultData A4
        {
            get => 
                this.a4;
            set => 
                this.a4 = value;
        }

        public ResultData A5
        {
            get => 
                this.a5;
            set => 
                this.a5 = value;
        }

        public ResultData A6
        {
            get => 
                this.a6;
            set => 
                this.a6 = value;
        }

        public ResultData A7
        {
            get => 
                this.a7;
            set => 
                this.a7 = value;
        }

        public ResultData A8
        {
            get => 
                this.a8;
            set => 
                this.a8 = value;
        }

        public ResultData A9
        {
            get => 
                this.a9;
            set => 
                this.a9 = value;
        }

        /// <summary>
        /// A10 shows that property names use plain decimal numbers with no zero padding. Code that
        /// builds names from an index therefore produces "A10", not "A010", and sorting those names
        /// as text puts A10 before A2.
        /// </summary>
        public ResultData A10
        {
            get => 
                this.a10;
            set => 
                this.a10 = value;
        }

        public ResultData A11
        {
            get => 
                this.a11;
            set => 
                this.a11 = value;
        }

        public ResultData A12
        {
            get => 
                this.a12;
            set => 
                this.a12 = value;
        }

        public ResultData A13
        {
            get => 
                this.a13;
            set => 
                this.a13 = value;
        }

        public ResultData A14
        {
            get => 
                this.a14;
            set => 
                this.a14 = value;
        }

        public ResultData A15
        {
            get => 
                this.a15;
            set => 
                this.a15 = value;
        }

        public ResultData A16
        {
            get => 
                this.a16;
            set => 
                this.a16 = value;
        }

        public ResultData A17
        {
            get => 
                this.a17;
            set => 
                this.a17 = value;
        }

        public ResultData A18
        {
            get => 
                this.a18;
            set => 
                this.a18 = value;
        }

        public ResultData A19
        {
            get => 
                this.a19;
            set => 
                this.a19 = value;
        }

        public ResultData A20
        {
            get => 
                this.a20;
            set => 
                this.a20 = value;
        }

        public ResultData A21
        {
            get => 
                this.a21;
            set => 
                this.a21 = value;
        }

        public ResultData A22
        {
            get => 
                this.a22;
            set => 
                this.a22 = value;
        }

        public ResultData A23
        {
            get => 
                this.a23;
            set => 
                this.a23 = value;
        }

        public ResultData A24
        {
            get => 
                this.a24;
            set => 
                this.a24 = value;
        }

        public ResultData A25
        {
            get => 
                this.a25;
            set => 
                this.a25 = value;
        }

        public ResultData A26
        {
            get => 
                this.a26;
            set => 
                this.a26 = value;
        }

        public ResultData A27
        {
            get => 
                this.a27;
            set => 
                this.a27 = value;
        }

        public ResultData A28
        {
            get => 
                this.a28;
            set => 
                this.a28 = value;
        }

        public ResultData A29
        {
            get => 
                this.a29;
            set => 
                this.a29 = value;
        }

        public ResultData A30
        {
            get => 
                this.a30;
            set => 
                this.a30 = value;
        }

        public ResultData A31
        {
            get => 
                this.a31;
            set => 
                this.a31 = value;
        }

        public ResultData A32
        {
            get => 
                this.a32;
            set => 
                this.a32 = value;
        }

        public ResultData A33
        {
            get => 
                this.a33;
            set => 
                this.a33 = value;
        }

        public ResultData A34
        {
            get => 
                this.a34;
            set => 
                this.a34 = value;
        }

        public ResultData A35
        {
            get => 
                this.a35;
            set => 
                this.a35 = value;
        }

        public ResultData A36
        {
            get => 
                this.a36;
            set => 
                this.a36 = value;
        }

        public ResultData A37
        {
            get => 
                this.a37;
            set => 
                this.a37 = value;
        }

        public ResultData A38
        {
            get => 
                this.a38;
            set => 
                this.a38 = value;
        }

        public ResultData A39
        {
            get => 
                this.a39;
            set => 
                this.a39 = value;
        }

        public ResultData A40
        {
            get => 
                this.a40;
            set => 
                this.a40 = value;
        }

        public ResultData A41
        {
            get => 
                this.a41;
            set => 
                this.a41 = value;
        }

        public ResultData A42
        {
            get => 
                this.a42;
            set => 
                this.a42 = value;
        }

        public ResultData A43
        {
            get => 
                this.a43;
            set => 
                this.a43 = value;
        }

        public ResultData A44
        {
            get => 
                this.a44;
            set => 
                this.a44 = value;
        }

        public ResultData A45
        {
            get => 
                this.a45;
            set => 
                this.a45 = value;
        }

        public ResultData A46
        {
            get => 
                this.a46;
            set => 
                this.a46 = value;
        }

        public ResultData A47
        {
            get => 
                this.a47;
            set => 
                this.a47 = value;
        }

        public ResultData A48
        {
            get => 
                this.a48;
            set => 
                this.a48 = value;
        }

        public ResultData A49
        {
            get => 
                this.a49;
            set => 
                this.a49 = value;
        }

        /// <summary>
        /// The order of writes across slots does not matter. Setting A50 and then A10 gives the
        /// same row as the reverse order, because each setter touches only its own field.
        /// </summary>
        public ResultData A50
        {
            get => 
                this.a50;
            set => 
                this.a50 = value;
        }

        public ResultData A51
        {
            get => 
                this.a51;
            set => 
                this.a51 = value;
        }

        public ResultData A52
        {
            get => 
                this.a52;
            set => 
                this.a52 = value;
        }

        public ResultData A53
        {
            get => 
                this.a53;
            set => 
                this.a53 = value;
        }

        public ResultData A54
        {
            get => 
                this.a54;
            set => 
                this.a54 = value;
        }

        public ResultData A55
        {
            get => 
                this.a55;
            set => 
                this.a55 = value;
        }

        public ResultData A56
        {
            get => 
                this.a56;
            set => 
                this.a56 = value;
        }

        public ResultData A57
        {
            get => 
                this.a57;
            set => 
                this.a57 = value;
        }

        public ResultData A58
        {
            get => 
                this.a58;
            set => 
                this.a58 = value;
        }

        public ResultData A59
        {
            get => 
                this.a59;
            set => 
                this.a59 = value;
        }

        public ResultData A60
        {
            get => 
                this.a60;
            set => 
                this.a60 = value;
        }

        public ResultData A61
        {
            get => 
                this.a61;
            set => 
                this.a61 = value;
        }

        public ResultData A62
        {
            get => 
                this.a62;
            set => 
                this.a62 = value;
        }

        public ResultData A63
        {
            get => 
                this.a63;
            set => 
                this.a63 = value;
        }

        public ResultData A64
        {
            get => 
                this.a64;
            set => 
                this.a64 = value;
        }

        public ResultData A65
        {
            get => 
                this.a65;
            set => 
                this.a65 = value;
        }

        public ResultData A66
        {
            get => 
                this.a66;
            set => 
                this.a66 = value;
        }

        public ResultData A67
        {
            get => 
                this.a67;
            set => 
                this.a67 = value;
        }

        public ResultData A68
        {
            get => 
                this.a68;
            set => 
                this.a68 = value;
        }

        public ResultData A69
        {
            get => 
                this.a69;
            set => 
                this.a69 = value;
        }

        public ResultData A70
        {
            get => 
                this.a70;
            set => 
                this.a70 = value;
        }

        public ResultData A71
        {
            get => 
                this.a71;
            set => 
                this.a71 = value;
        }

        public ResultData A72
        {
            get => 
                this.a72;
            set => 
                this.a72 = value;
        }

        public ResultData A73
        {
            get => 
                this.a73;
            set => 
                this.a73 = value;
        }

        public ResultData A74
        {
            get => 
                this.a74;
            set => 
                this.a74 = value;
        }

        public ResultData A75
        {
            get => 
                this.a75;
            set => 
                this.a75 = value;
        }

        public ResultData A76
        {
            get => 
                this.a76;
            set => 
                this.a76 = value;
        }

        public ResultData A77
        {
            get => 
                this.a77;
            set => 
                this.a77 = value;
        }

        public ResultData A78
        {
            get => 
                this.a78;
            set => 
                this.a78 = value;
        }

        public ResultData A79
        {
            get => 
                this.a79;
            set => 
                this.a79 = value;
        }

        public ResultData A80
        {
            get => 
                this.a80;
            set => 
                this.a80 = value;
        }

        public ResultData A81
        {
            get => 
                this.a81;
            set => 
                this.a81 = value;
        }

        public ResultData A82
        {
            get => 
                this.a82;
            set => 
                this.a82 = value;
        }

        public ResultData A83
        {
            get => 
                this.a83;
            set => 
                this.a83 = value;
        }

        public ResultData A84
        {
            get => 
                this.a84;
            set => 
                this.a84 = value;
        }

        public ResultData A85
        {
            get => 
                this.a85;
            set => 
                this.a85 = value;
        }

        public ResultData A86
        {
            get => 
                this.a86;
            set => 
                this.a86 = value;
        }

        public ResultData A87
        {
            get => 
                this.a87;
            set => 
                this.a87 = value;
        }

        public ResultData A88
        {
            get => 
                this.a88;
            set => 
                this.a88 = value;
        }

        public ResultData A89
        {
            get => 
                this.a89;
            set => 
                this.a89 = value;
        }

        public ResultData A90
        {
            get => 
                this.a90;
            set => 
                this.a90 = value;
        }

        public ResultData A91
        {
            get => 
                this.a91;
            set => 
                this.a91 = value;
        }

        public ResultData A92
        {
            get => 
                this.a92;
            set => 
                this.a92 = value;
        }

        public ResultData A93
        {
            get => 
                this.a93;
            set => 
                this.a93 = value;
        }

        public ResultData A94
        {
            get => 
                this.a94;
            set => 
                this.a94 = value;
        }

        public ResultData A95
        {
            get => 
                this.a95;
            set => 
                this.a95 = value;
        }

        public ResultData A96
        {
            get => 
                this.a96;
            set => 
                this.a96 = value;
        }

        public ResultData A97
        {
            get => 
                this.a97;
            set => 
                this.a97 = value;
        }

        public ResultData A98
        {
            get => 
                this.a98;
            set => 
                this.a98 = value;
        }

        /// <summary>
        /// A99 is the second-to-last slot, so the numbering does not stop at 99. A caller that
        /// walks the slots with an index bounded below 100 would visit 0 through 99 and miss A100;
        /// the bound has to include 100 to reach all 101.
        /// </summary>
        public ResultData A99
        {
            get => 
                this.a99;
            set => 
                this.a99 = value;
        }

        /// <summary>
        /// Last slot in the row. Its getter returns the default ResultData value until a setter
        /// call stores something else, so from this class alone a reader cannot tell whether A100
        /// was never set or was set to that same default.
        /// </summary>
        public ResultData A100
        {
            get => 
                this.a100;
            set => 
                this.a100 = value;
        }
    }
}
