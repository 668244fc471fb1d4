/*
 * Plain mutable value pairs and triples with public fields; StateX stores each jump as a condition
 * and target pair.
 */
namespace Teldalor {

    public struct Tuple<T1, T2> {

        public T1 _1;
        public T2 _2;

        public Tuple(T1 _1_, T2 _2_) {
            this._1 = _1_;
            this._2 = _2_;
        }
    }

    public struct Tuple<T1, T2, T3> {

        public T1 _1;
        public T2 _2;
        public T3 _3;

        public Tuple(T1 _1_, T2 _2_, T3 _3_) {
            this._1 = _1_;
            this._2 = _2_;
            this._3 = _3_;
        }
    }

}
